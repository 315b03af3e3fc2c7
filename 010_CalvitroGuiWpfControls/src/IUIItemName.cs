namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Defines a standard name for UI-Modules
    /// </summary>
    public interface IUIItemName
    {
        /// <summary>
        /// Raised when GetItemName would return a different text.
        /// </summary>
        event UITypeItemNameChangedEventHandler ItemNameChanged;

        /// <summary>
        /// Name of a item.
        /// </summary>
        /// <returns>TypeName of this.<see cref="object"/></returns>
        string GetItemName();
    }

    /// <summary>
    /// The sender is the item whose name changed.
    /// </summary>
    public delegate void UITypeItemNameChangedEventHandler(IUIItemName sender);
}
