using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Methode zu einem festen Verlust in dB.
    /// </summary>
    [Serializable]
    internal class SerialMarkerOTDRNonReflectionFix : SerialMarkerOTDR
    {
        /// <summary>
        /// Field names define the stored format and must stay unchanged.
        /// </summary>
        public double m_verlust;
        public string m_markertyp;
    }
}
