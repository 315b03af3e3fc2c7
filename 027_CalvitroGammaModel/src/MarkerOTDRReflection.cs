namespace Calvitro.Gamma
{
    /// <summary>
    /// A reflective OTDR event with the loss and the reflection given by the instrument.
    /// </summary>
    public class MarkerOTDRReflection : MarkerOTDR
    {
        public MarkerOTDRReflection(string name, TraceOTDR trace, int position, double verlust, double reflection, string markertyp)
            : base(name, trace, position)
        {
            Verlust = verlust;
            Reflection = reflection;
            Markertyp = markertyp;
        }

        public double Verlust { get; set; }

        public double Reflection { get; set; }

        public string Markertyp { get; set; }

        /// <summary>
        /// The values belong to the position the instrument found, so the marker is not moved.
        /// </summary>
        public override bool Verschiebbar
        {
            get { return false; }
        }

        protected override Marker CreateClone(Trace trace)
        {
            return new MarkerOTDRReflection(Name, trace as TraceOTDR, 0, Verlust, Reflection, Markertyp);
        }
    }
}
