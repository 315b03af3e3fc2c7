namespace Calvitro.Gamma
{
    /// <summary>
    /// A PIM trace over time at two fixed carrier frequencies.
    /// </summary>
    public class TracePIMFrequency : Trace
    {
        public TracePIMFrequency(Datensatz datensatz, PIMFrequencyOrder order)
            : base(datensatz)
        {
            Order = order;
        }

        public PIMFrequencyOrder Order { get; set; }

        /// <summary>
        /// The frequency of the intermodulation product of the order.
        /// </summary>
        public double OrderImFrequency { get; set; }

        public double Frequency1 { get; set; }

        public double Frequency2 { get; set; }

        public bool PowerOn { get; set; }

        protected override Trace CreateClone(Datensatz datensatz)
        {
            return new TracePIMFrequency(datensatz, Order);
        }

        protected override void CopyTo(Trace trace)
        {
            base.CopyTo(trace);
            var ziel = (TracePIMFrequency)trace;
            ziel.OrderImFrequency = OrderImFrequency;
            ziel.Frequency1 = Frequency1;
            ziel.Frequency2 = Frequency2;
            ziel.PowerOn = PowerOn;
        }
    }
}
