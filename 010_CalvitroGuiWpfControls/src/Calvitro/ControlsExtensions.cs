/*
 * Adds two TextBox and element helpers. The first maps a point to a caret index that lies between
 * characters: it moves past a character when the point is nearer that character's right edge than
 * its left edge. The second sets a margin and returns the same control for chaining.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Effects;
using System.Windows.Automation.Peers;
using System.Windows.Automation;

namespace Calvitro
{
    public static class ControlsExtensions
    {
        public static int GetCharacterIndexFromPointCorrected(this TextBox textbox, Point point)
        {
            // Null text yields index 0 without asking the TextBox.
            if (textbox.Text == null) return 0;

            var i = textbox.GetCharacterIndexFromPoint(point, true);

            if (i >= 0 && i < textbox.Text.Length)
            {
                var rectLeft1 = Math.Abs(point.X - textbox.GetRectFromCharacterIndex(i + 1).X);
                var rectLeft0 = Math.Abs(point.X - textbox.GetRectFromCharacterIndex(i).X);

                // Example: a point closer to the left edge of character i+1 (the right edge of i)
                // than to the left edge of i gives i+1.
                if (rectLeft1 < rectLeft0) i++;
            }


            return i;
        }

        public static T WithMargin<T>(this T control, Thickness margin) where T : FrameworkElement
        {
            control.Margin = margin;
            return control;
        }
    }
}
