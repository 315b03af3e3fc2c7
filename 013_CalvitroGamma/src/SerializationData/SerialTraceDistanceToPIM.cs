using System;
using System.Collections.Generic;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein Trace im PIM-Mode
    /// </summary>
    [Serializable]
    internal class SerialTraceDistanceToPIM : SerialTrace
    {
        /// <summary>
        /// Die erste Sendefrequenz
        /// </summary>
        public double m_frequency1;
        /// <summary>
        /// Die zweite Sendefrequenz
        /// </summary>
        public double m_frequency2;

        /// <summary>
        /// The stored format depends on this exact field name.
        /// </summary>
        public List<int> m_fixMarkerPosistions;
    }
}
