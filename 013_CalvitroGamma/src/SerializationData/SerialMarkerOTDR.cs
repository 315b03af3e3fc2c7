using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Basisklasse für die verschiedenen OTDR-Marker
    /// </summary>
    [Serializable]
    internal abstract class SerialMarkerOTDR : SerialMarker
    {
        /// <summary>
        /// Null means not set.
        /// </summary>
        public System.Nullable<bool> m_zeigeNamen = null;
    }
}
