/*
 * Edits a property value interactively: the edit style sets the editing UI, and any new value
 * comes back through a callback.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface ITypeEditor
    {
        /// <summary>
        /// The editor passes each new value to setValueCallback; isReadOnly tells it whether
        /// changes are allowed.
        /// </summary>
        void EditValue(ITypeDescriptorContext context, object value, Action<object> setValueCallback, bool isReadOnly, IServiceProvider serviceProvider);

        EditorEditStyle GetEditStyle(ITypeDescriptorContext context, bool isReadOnly);

        UIElement GetCustomButtonContent(Size size, Brush foreground);
    }
}
