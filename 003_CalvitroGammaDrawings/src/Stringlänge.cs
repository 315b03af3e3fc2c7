/*
 * Text measurement helpers on a caller-supplied Graphics; every result is truncated to whole
 * pixels.
 */
using System.Drawing;

namespace Calvitro.Gamma.Drawings
{
    public static class Stringlänge
    {
        #region Public Methoden

        /// <summary>
        /// Gibt die Länge eines Strings in Pixel an
        /// </summary>
        public static int Länge(Graphics graphics, string zeichenkette, Font font)
        {
            return (int)graphics.MeasureString(zeichenkette, font).Width;
        }

        /// <summary>
        /// Gibt die Höhe eines Strings in Pixel an
        /// </summary>
        public static int Höhe(Graphics graphics, string zeichenkette, Font stringFont)
        {
            return (int)graphics.MeasureString(zeichenkette, stringFont).Height;
        }

        public static int LabelPositionRechts(int positionX, string text, Graphics graphics, Font font)
        {
            SizeF groesse = graphics.MeasureString(text, font);
            // Returns the x at which the text must start so that it ends at positionX.
            return positionX - (int)groesse.Width;
        }

        public static int LabelPositionMitte(int positionX, string text, Graphics graphics, Font font)
        {
            SizeF groesse = graphics.MeasureString(text, font);
            // The cast binds before the division, so the width is truncated and then halved as an
            // integer: width 25.7 at positionX 100 gives 100 − 12 = 88.
            return positionX - (int)groesse.Width / 2;
        }

        #endregion Public Methoden
    }
}
