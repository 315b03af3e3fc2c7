namespace Calvitro.Gamma
{
    /// <summary>
    /// A point of an OTDR evaluation: a point index and the displayed value there.
    /// </summary>
    public class OTDRPunkt
    {
        public OTDRPunkt(int position, double wert)
        {
            Position = position;
            Wert = wert;
        }

        public int Position { get; private set; }

        public double Wert { get; private set; }
    }
}
