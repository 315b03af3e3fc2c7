/*
 * Renders a value into a Drawing of a requested size; DrawValueSupported reports whether a context
 * can be drawn.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface ITypeDrawService
    {
        Drawing DrawValue(object value, Size size, ITypeDescriptorContext context);

        bool DrawValueSupported(ITypeDescriptorContext context);
    }
}
