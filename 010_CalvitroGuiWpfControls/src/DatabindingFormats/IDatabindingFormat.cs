/*
 * Describes the bold, italic and brush settings for displaying a bound value; either flag may be
 * null.
 */
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.DatabindingFormats
{
    public interface IDatabindingFormat
    {
        bool? Bold { get; }

        bool? Italic { get; }

        Brush Foreground { get; }

        Brush Background { get; }
    }
}
