/*
 * Holds one limit value with a hide flag and an alarm flag; the parameterless constructor leaves
 * limit 0, Ausblenden true and alarm off. The curve drawer treats a Limit1 of 0 as no limit.
 */
namespace Calvitro.Gamma.Drawings
{
    public class Limits
    {
        private double m_limit1 = 0;
        private bool m_ausblenden = true;
        private bool m_limitAlarm = false;


        public Limits(double limit1, bool ausblenden, bool limitAlarm)
        {
            m_limit1 = limit1;
            m_ausblenden = ausblenden;
            m_limitAlarm = limitAlarm;
        }


        public Limits()
        {
        }

        public bool Limitalarm { get =>m_limitAlarm; set => m_limitAlarm = value; }
        public bool Ausblenden { get =>m_ausblenden; set => m_ausblenden = value; }
        public double Limit1 { get => m_limit1; set => m_limit1 = value; }
    }

}
