namespace Calvitro.Gamma
{
    /// <summary>
    /// Base of the markers of an OTDR evaluation.
    /// </summary>
    public abstract class MarkerOTDR : Marker
    {
        protected MarkerOTDR(string name, TraceOTDR trace, int position)
            : base(name, trace, position)
        {
        }

        /// <summary>
        /// The displayed value of a point, with the index limited to the points of the trace.
        /// </summary>
        protected double WertAn(int index)
        {
            int anzahl = Trace.GammaPoints.Count;
            if (anzahl == 0)
            {
                return 0;
            }
            return Trace.GetWert(System.Math.Max(0, System.Math.Min(anzahl - 1, index)));
        }
    }
}
