namespace Calvitro.Gamma
{
    /// <summary>
    /// A non-reflective OTDR event with the loss in dB given by the instrument.
    /// </summary>
    public class MarkerOTDRNonReflectionFix : MarkerOTDR
    {
        public MarkerOTDRNonReflectionFix(string name, TraceOTDR trace, int position, double verlust, string markertyp)
            : base(name, trace, position)
        {
            Verlust = verlust;
            Markertyp = markertyp;
        }

        public double Verlust { get; set; }

        public string Markertyp { get; set; }

        /// <summary>
        /// The loss belongs to the position the instrument found, so the marker is not moved.
        /// </summary>
        public override bool Verschiebbar
        {
            get { return false; }
        }

        protected override Marker CreateClone(Trace trace)
        {
            return new MarkerOTDRNonReflectionFix(Name, trace as TraceOTDR, 0, Verlust, Markertyp);
        }
    }
}
