using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Collection binder whose item type is T.
    /// </summary>
    public class CalvitroDataGrid2CollectionBinder<T> : CalvitroDataGrid2CollectionBinder
    {
        public CalvitroDataGrid2CollectionBinder(IEnumerable<T> collection)
            : base(collection, typeof(T))
        {
        }
    }

    /// <summary>
    /// Raised by a collection binder for the rows it has just filled.
    /// </summary>
    public delegate void AddRowEventHandler(CalvitroDataGrid2CollectionBinder binder, IEnumerable<CalvitroDataGrid2.Row> rows);
}
