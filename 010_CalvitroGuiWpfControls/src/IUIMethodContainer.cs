/*
 * Supplies the UI method adapters that one item offers.
 */
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface IUIMethodContainer : IUITypeItemName
    {
        IEnumerable<IUIMethodAdapter> UIMethods();
    }
}
