using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Dies ist die Ermittlung eines Verlustes durch LSA
    /// </summary>
    [Serializable]
    internal class SerialMarkerOTDRNonReflectionVariabel : SerialMarkerOTDRNonReflectionFix
    {
        /// <summary>
        /// Adds four positions to the loss and marker type inherited from the fixed variant.
        /// </summary>
        public int m_deltaPosAnkommendStart;
        public int m_deltaPosAnkommendStop;
        public int m_deltaPosAbgehendStart;
        public int m_deltaPosAbgehendStop;
    }
}
