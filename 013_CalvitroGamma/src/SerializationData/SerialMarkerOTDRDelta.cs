using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// DUe Methode der Bestimmung, die dem Dreieck D zugrunde liegt
    /// </summary>
    [Serializable]
    internal class SerialMarkerOTDRDelta : SerialMarkerOTDR
    {
        /// <summary>
        /// Stored as numbers: Zweipunkt is 0 and LSA is 1; reordering changes the meaning of saved
        /// files.
        /// </summary>
        public enum SerialDeltaMethod { Zweipunkt, LSA };
        public int m_deltaPos;
        public SerialDeltaMethod m_messMethode;

        // ist der Marker ein reflektiver Marker
        public System.Nullable<bool> m_isRefectiv = null;
    }
}
