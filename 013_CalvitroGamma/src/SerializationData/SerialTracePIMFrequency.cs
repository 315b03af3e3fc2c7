using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein Trace im PIM-Mode
    /// </summary>
    [Serializable]
    internal class SerialTracePIMFrequency : SerialTrace
    {
        /// <summary>
        /// Die gemessene Intermodulationsfrequenz
        /// </summary>
        public double m_thirdOrderIMFrequency;
        /// <summary>
        /// Die erste Sendefrequenz
        /// </summary>
        public double m_frequency1;
        /// <summary>
        /// Die zweite Sendefrequenz
        /// </summary>
        public double m_frequency2;

        /// <summary>
        /// Die Ordnung der PIM
        /// </summary>
        public SerialPIMFrequencyOrder m_order;
    }
}
