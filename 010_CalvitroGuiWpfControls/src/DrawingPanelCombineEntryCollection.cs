/*
 * An observable list of layers whose change notifications let the panel hook each entry and
 * redraw.
 */
using System.Collections.ObjectModel;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingPanelCombineEntryCollection : ObservableCollection<DrawingPanelCombineEntry>
    {
        public DrawingPanelCombineEntryCollection()
        {
        }
    }
}
