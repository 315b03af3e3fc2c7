/*
 * Builds UI method entries that apply to a whole set of selected objects.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    using System.Collections;
    using System.Collections.Generic;

    public interface IMultiselectMethodAdapterService
    {
        IEnumerable<IUIMethod> CreateEntries(IEnumerable selectedObjects);
    }
}
