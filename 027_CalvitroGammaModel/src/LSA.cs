using System;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A least-squares straight line A + B·index through the displayed values of a range of points
    /// of a trace. Pos1 and Pos2 are the points of the line at the start and the end of the range.
    /// </summary>
    public class LSA
    {
        private LSA(double a, double b, int von, int bis)
        {
            A = a;
            B = b;
            Pos1 = new OTDRPunkt(von, a + b * von);
            Pos2 = new OTDRPunkt(bis, a + b * bis);
        }

        /// <summary>
        /// The value of the line at index 0.
        /// </summary>
        public double A { get; private set; }

        /// <summary>
        /// The slope of the line per point.
        /// </summary>
        public double B { get; private set; }

        public OTDRPunkt Pos1 { get; private set; }

        public OTDRPunkt Pos2 { get; private set; }

        /// <summary>
        /// Fits the line through the points from von to bis (either order, limited to the trace);
        /// null when fewer than two points lie in the range.
        /// </summary>
        public static LSA Berechnen(Trace trace, int von, int bis)
        {
            if (von > bis)
            {
                int tmp = von;
                von = bis;
                bis = tmp;
            }
            von = Math.Max(0, von);
            bis = Math.Min(trace.GammaPoints.Count - 1, bis);
            int n = bis - von + 1;
            if (n < 2)
            {
                return null;
            }
            double summeX = 0, summeY = 0, summeXX = 0, summeXY = 0;
            for (int i = von; i <= bis; i++)
            {
                double y = trace.GetWert(i);
                summeX += i;
                summeY += y;
                summeXX += (double)i * i;
                summeXY += i * y;
            }
            double b = (n * summeXY - summeX * summeY) / (n * summeXX - summeX * summeX);
            double a = (summeY - b * summeX) / n;
            return new LSA(a, b, von, bis);
        }
    }
}
