using System;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// UI method entry that also states whether it applies to several selected objects.
    /// </summary>
    public interface IUIMethodAdapter : IUIMethod, IDisposable
    {
        /// <summary>
        /// Gets a boolean indicating, if this can work with multiselct or not
        /// </summary>
        bool MultiSelect { get; }
    }
}
