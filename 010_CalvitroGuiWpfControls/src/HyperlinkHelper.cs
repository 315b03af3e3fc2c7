using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class HyperlinkHelper
    {
        /// <summary>
        /// A text block with one link. A click calls the callback with the uri, or opens the uri
        /// when no callback is given.
        /// </summary>
        public static UIElement CreateHyperlink(string text, Uri uri, Action<Uri> clickCallback)
        {
            Hyperlink hyperlink = new Hyperlink(new Run(text)) { NavigateUri = uri };
            hyperlink.Click += (sender, e) =>
            {
                if (clickCallback != null)
                {
                    clickCallback(uri);
                }
                else if (uri != null)
                {
                    System.Diagnostics.Process.Start(uri.ToString());
                }
            };
            return new TextBlock(hyperlink);
        }
    }
}
