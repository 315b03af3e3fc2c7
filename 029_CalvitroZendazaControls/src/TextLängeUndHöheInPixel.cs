using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ZendazaControls
{
    public static class TextLängeUndHöheInPixel
    {
        /// <summary>
        /// Width in pixels of the text in the given font and size.
        /// </summary>
        public static int StringLänge(string text, FontFamily schrift, int größe)
        {
            FormattedText formatiert = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(schrift, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), größe, Brushes.Black, 1.0);
            return (int)Math.Ceiling(formatiert.WidthIncludingTrailingWhitespace);
        }
    }
}
