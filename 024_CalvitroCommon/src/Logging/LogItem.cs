namespace Calvitro.Logging
{
    public class LogItem
    {
        public LogItem(string category, string message, LogType type, object tag)
        {
            Category = category;
            Message = message;
            Type = type;
            Tag = tag;
        }

        public string Category { get; }

        public string Message { get; }

        public LogType Type { get; }

        /// <summary>
        /// The object the entry is about (a trace or a drawer), or null.
        /// </summary>
        public object Tag { get; }

        public override string ToString()
        {
            return Type + " " + Category + ": " + Message;
        }
    }
}
