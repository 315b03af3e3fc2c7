using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// An editor offered by a binder: the content of its button and the edit started by it.
    /// </summary>
    public interface IDatabindingEditor
    {
        UIElement ButtonContent(Size size, Brush foreground);

        void EditValue();
    }

    public interface IDatabindingServiceValidation
    {
        IValidationMessage Validate();
    }

    public interface IDatabindingServiceSubBindings
    {
        bool GetSubBindingsSupported { get; }

        bool StartExpanded { get; }

        IEnumerable<IPropertyGridPropertyBinder> GetSubBindngs();
    }

    public interface IDatabindingServiceDrawValue
    {
        Drawing DrawValue(object value, Size size);
    }

    public interface IDatabindingServiceBackgroundText
    {
        bool TryGetBackgroundText(IDatabinder binder, out string backgroundtext, out AlignmentX alignment);
    }

    public interface IBackgroundTextServiceProvider
    {
        IDatabindingServiceBackgroundText GetService(ITypeDescriptorContext context);
    }

    /// <summary>
    /// A converter with sub-properties that tells whether they are shown expanded at first.
    /// </summary>
    public interface IExpandableDefaultExpandedConverter
    {
        bool StartExpanded { get; }
    }

    /// <summary>
    /// Tells a binder whether a change is recorded as an undo command.
    /// </summary>
    public interface IDataBindingServiceCreateCommand
    {
        bool GetCreateCommand();
    }

    public interface IBindingControlProvider
    {
        FrameworkElement CreateBindingControl(IDatabinder databinder);
    }

    /// <summary>
    /// Marks the text box of a bound control as the one a drop-down editor opens below.
    /// </summary>
    public interface IDropdownService
    {
    }

    public enum EditorEditStyle
    {
        None,
        Modal,
        DropDown
    }
}
