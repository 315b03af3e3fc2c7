using System;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// A view model service whose caller ends it with Dispose.
    /// </summary>
    public interface IViewModelServiceDisposeable<T, M> : IViewModelService<T, M>, IDisposable
    {
    }

    /// <summary>
    /// Type name and item name of an item shown in a UI.
    /// </summary>
    public interface IUITypeItemName : IUITypeName, IUIItemName
    {
    }

    public interface ICancelationService
    {
        event CancelEventHandler Cancel;
    }

    /// <summary>
    /// isValid tells whether the edited value was valid when the edit was cancelled.
    /// </summary>
    public delegate void CancelEventHandler(bool isValid);
}
