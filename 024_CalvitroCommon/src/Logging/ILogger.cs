/*
 * Write side for appending log entries and read side for replaying them, kept as separate
 * interfaces.
 */
using System.Collections.Generic;

namespace Calvitro.Logging
{
    public interface ILogger
    {
        void Append(LogItem item);

        void Append(string message, string category);

        void AppendError(string category, string message, object tag);
    }

    public interface ILoggerReadable
    {
        IEnumerable<LogItem> PlayItems();
    }
}
