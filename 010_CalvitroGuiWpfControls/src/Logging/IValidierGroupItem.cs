/*
 * A single message together with its associated data objects.
 */
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
    public interface IValidierGroupItem
    {
        string Message { get; }

        IEnumerable<object> Datas { get; }
    }
}
