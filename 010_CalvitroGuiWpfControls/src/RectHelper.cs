/*
 * Converts a Rect to and from semicolon-separated text of X, Y, width and height in invariant
 * culture, so a saved value reads back the same under any locale.
 */
using System.Windows;
using System.Globalization;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class RectHelper
    {
        public static string SerializeToString(Rect rect)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Rect? FromSerializeString(string setting)
        {
            if (string.IsNullOrWhiteSpace(setting))
            {
                return null;
            }

            // Fields after the fourth are ignored; fewer than four, or any field that fails to
            // parse, yields null, as does blank input.
            var entries = setting.Split(';');

            double x, y, width, height;
            if (entries.Length >= 4 &&
                double.TryParse(entries[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(entries[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                double.TryParse(entries[2], NumberStyles.Float, CultureInfo.InvariantCulture, out width) &&
                double.TryParse(entries[3], NumberStyles.Float, CultureInfo.InvariantCulture, out height))
            {
                return new Rect(x, y, width, height);
            }

            return null;
        }
    }
}
