/*
 * Lets a RectangleF test whether it contains a Vektor2D, narrowing both coordinates to float.
 */
using Calvitro.Gamma.Math2D;
using System.Drawing;

namespace Calvitro.Gamma
{
    internal static class Vektor2DErweiterungen
    {
        public static bool Contains(this RectangleF rechteck, Vektor2D punkt)
        {
            return rechteck.Contains((float)punkt.X, (float)punkt.Y);
        }
    }
}
