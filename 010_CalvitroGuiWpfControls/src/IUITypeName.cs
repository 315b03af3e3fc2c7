namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Defines a method to get the type name and the plural of the type name (for UIs)
    /// </summary>
    public interface IUITypeName
    {
        /// <summary>
        /// Type name of a type, but not the class name! (used für UIs).
        /// </summary>
        /// <returns>TypeName of a item, wher this would be used.</returns>
        string GetTypName();

        /// <summary>
        /// Plural of the type name, but not the class name! (used für UIs).
        /// </summary>
        /// <returns>TypeNamePlural of a item, wher this would be used.</returns>
        string GetTypNamePlural();
    }
}
