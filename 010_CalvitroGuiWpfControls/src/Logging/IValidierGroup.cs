/*
 * A named group of items that share one LogType, each item carrying a message.
 */
using Calvitro.Logging;
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls.Logging
{
    public interface IValidierGroup
    {
        string Name { get; }

        LogType Type { get; }

        IEnumerable<IValidierGroupItem> Items { get; }
    }
}
