namespace Calvitro.Gamma
{
    /// <summary>
    /// A PIM trace over a sweep of one carrier while the other stays fixed.
    /// </summary>
    public class TraceSweepPIM : Trace
    {
        public TraceSweepPIM(Datensatz datensatz, PIMFrequencyOrder order)
            : base(datensatz)
        {
            Order = order;
        }

        public PIMFrequencyOrder Order { get; set; }

        public double OrderImFrequency { get; set; }

        public double FixedF1 { get; set; }

        public double FixedF2 { get; set; }

        public double F1Start { get; set; }

        public double F1Stop { get; set; }

        public double F2Start { get; set; }

        public double F2Stop { get; set; }

        public bool PowerOn { get; set; }

        protected override Trace CreateClone(Datensatz datensatz)
        {
            return new TraceSweepPIM(datensatz, Order);
        }

        protected override void CopyTo(Trace trace)
        {
            base.CopyTo(trace);
            var ziel = (TraceSweepPIM)trace;
            ziel.OrderImFrequency = OrderImFrequency;
            ziel.FixedF1 = FixedF1;
            ziel.FixedF2 = FixedF2;
            ziel.F1Start = F1Start;
            ziel.F1Stop = F1Stop;
            ziel.F2Start = F2Start;
            ziel.F2Stop = F2Stop;
            ziel.PowerOn = PowerOn;
        }
    }
}
