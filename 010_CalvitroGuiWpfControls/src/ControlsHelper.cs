/*
 * Walks an element's logical Parent chain up to its Window, and returns the application's main
 * window if none is found or the element is null.
 */
#region Using directives

using System.Windows;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ControlsHelper
    {
        #region Public methods

        public static Window ParentWindow(this FrameworkElement item)
        {
            while (item != null)
            {
                if (item is Window parent)
                    return parent;

                item = item.Parent as FrameworkElement;
            }

            return Application.Current.MainWindow;
        }

        #endregion
    }
}
