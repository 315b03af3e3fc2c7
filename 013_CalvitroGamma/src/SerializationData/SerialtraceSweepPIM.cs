/*
 * Serialized PIM sweep trace: adds the fixed values and start/stop ranges of both transmit
 * frequencies, plus the intermodulation frequency and its order.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    [Serializable]
    internal class SerialTraceSweepPIM : SerialTrace
    {
        public double m_orderIMFrequency;
        public double m_fixedF1;
        public double m_fixedF2;
        public double m_f1Start;
        public double m_f1Stop;
        public double m_f2Start;
        public double m_f2Stop;
        public SerialPIMFrequencyOrder m_order;
    }
}
