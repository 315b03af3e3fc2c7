/*
 * An ordered list of an entry's transformers; the entry watches its changes to hook each
 * transformer's Invalidated event.
 */
using System.Collections.ObjectModel;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingPanelCombineTransformerCollection : ObservableCollection<IDrawingPanelCombineEntryTransformer>
    {
        public DrawingPanelCombineTransformerCollection()
        {
        }
    }
}
