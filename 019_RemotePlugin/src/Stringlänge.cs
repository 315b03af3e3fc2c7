/*
 * Measures text in pixels through WPF FormattedText for the drawing helpers. Länge, Höhe and
 * LabelPositionRechts read only the DFont's size. They measure a normal-weight, normal-style Arial
 * whatever the DFont's style, and GetTextSize truncates the result to whole units.
 */
using Calvitro.Drawing;
namespace Remote_Plugin
{
    static public  class Stringlänge
    {
        public static int Länge(string zeichenKette, DFont stringFont)
        {
            System.Windows.Media.FontFamily fontFamililyHolder = new System.Windows.Media.FontFamily("Arial");
            double fontSize = stringFont.Size;
            System.Drawing.SizeF sz = new System.Drawing.SizeF();
            sz = (System.Drawing.SizeF)GetTextSize(zeichenKette, fontFamililyHolder, fontSize);
            return (int)sz.Width;
        }

        public static int Höhe(string zeichenKette, DFont stringFont)
        {
            System.Windows.Media.FontFamily fontFamililyHolder = new System.Windows.Media.FontFamily("Arial");
            double fontSize = stringFont.Size;
            System.Drawing.SizeF sz = new System.Drawing.SizeF();
            sz = (System.Drawing.SizeF)GetTextSize(zeichenKette, fontFamililyHolder, fontSize);
            return (int)sz.Height;
        }

        /// <summary>
        /// Returns the left X at which the text ends exactly at positionX: a positionX of 300 and a
        /// width of 120 give 180.
        /// </summary>
        public static int LabelPositionRechts(int positionX, string text, DFont stringFont)
        {
            System.Windows.Media.FontFamily fontFamilyHolder = new System.Windows.Media.FontFamily("Arial");
            double fontSize;
            fontSize = stringFont.Size;
            System.Drawing.SizeF sz = (System.Drawing.SizeF)GetTextSize(text, fontFamilyHolder, fontSize);

            return positionX - (int)sz.Width;
        }

        public static System.Drawing.Size GetTextSize(string text, System.Windows.Media.FontFamily fontFamily, double fontSize)
        {
            // Null text measures as 0 by 0.
            if (text == null)
            {
                return new System.Drawing.Size(0, 0);
            }

            System.Windows.Media.Typeface consolas =
                new System.Windows.Media.Typeface(fontFamily, System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal);

            // Uses the current culture, left-to-right flow and a pixels-per-dip of 1, so the size
            // comes back in device-independent units without DPI scaling.
            System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(text, 
                System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, consolas, fontSize, 
                System.Windows.Media.Brushes.Black, new System.Windows.Media.NumberSubstitution(), 1);

            // Truncated, not rounded: 123.7 becomes 123.
            int textWidth = (int)formattedText.Width;
            int textHeight = (int)formattedText.Height;

            return new System.Drawing.Size(textWidth, textHeight);
        }
    }
}
