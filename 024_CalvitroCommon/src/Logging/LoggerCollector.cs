using System.Collections.Generic;
using System.Diagnostics;

namespace Calvitro.Logging
{
    /// <summary>
    /// Keeps every entry in the order it was appended, so that a log view can play them back.
    /// </summary>
    public class LoggerCollector : ILogger, ILoggerReadable
    {
        private readonly List<LogItem> m_items = new List<LogItem>();
        private readonly bool m_writeToTrace;

        /// <param name="writeToTrace">true also writes each entry to System.Diagnostics.Trace.</param>
        public LoggerCollector(bool writeToTrace)
        {
            m_writeToTrace = writeToTrace;
        }

        public void Append(LogItem item)
        {
            lock (m_items)
            {
                m_items.Add(item);
            }
            if (m_writeToTrace)
            {
                Trace.WriteLine(item.ToString());
            }
        }

        public void Append(string message, string category)
        {
            Append(new LogItem(category, message, LogType.Log, null));
        }

        public void AppendError(string category, string message, object tag)
        {
            Append(new LogItem(category, message, LogType.Error, tag));
        }

        public IEnumerable<LogItem> PlayItems()
        {
            lock (m_items)
            {
                return m_items.ToArray();
            }
        }
    }
}
