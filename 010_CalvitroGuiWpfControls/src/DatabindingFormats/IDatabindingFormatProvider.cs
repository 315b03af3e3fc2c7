/*
 * Picks the display format for a value from its type-descriptor context.
 */
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls.DatabindingFormats
{
    public interface IDatabindingFormatProvider
    {
        IDatabindingFormat GetFormat(ITypeDescriptorContext context, object value);
    }
}
