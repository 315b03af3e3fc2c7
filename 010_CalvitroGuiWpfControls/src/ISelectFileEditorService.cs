namespace Calvitro.Gui.Wpf.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// A menthode wich can be passed to the item, source or resource parameter 
    /// of the SelectFileEditor.
    /// </summary>
    public interface ISelectFileEditorService
    {
        /// <summary>
        /// Gets the filter of the FileDialog
        /// </summary>
        string GetFilter(ITypeDescriptorContext context);

        /// <summary>
        /// Directory the file dialog opens in for the property described by the context.
        /// </summary>
        string GetInitialDirectory(ITypeDescriptorContext context);

        /// <summary>
        /// True lets the dialog return several files, so FileSelected may receive more than one
        /// name.
        /// </summary>
        bool GetMultiselect(ITypeDescriptorContext context);

        string GetTitle(ITypeDescriptorContext context);

        /// <summary>
        /// Called with the chosen file names; the array holds several entries only when multiselect
        /// was allowed.
        /// </summary>
        void FileSelected(string[] filenames, ITypeDescriptorContext context);

    }
}
