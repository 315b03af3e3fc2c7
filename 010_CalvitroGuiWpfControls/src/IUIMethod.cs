using System;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Everything, wich can be specified. Represents one method in a UI.
    /// </summary>
    public interface IUIMethod : IDisposable
    {
        /// <summary>
        /// Gets a UIElement which sould be be a image
        /// </summary>
        UIElement Image { get; }

        /// <summary>
        /// Gets the name of the method.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets a boolean, wich definese, if this entry can be selected or not
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Calls the method defined in this
        /// </summary>
        void Do();

        /// <summary>
        /// Raised if the IsEnabled value has changed
        /// </summary>
        event Action<IUIMethod> IsEnableChanged;
    }
}
