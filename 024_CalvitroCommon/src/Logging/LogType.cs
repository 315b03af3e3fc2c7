namespace Calvitro.Logging
{
    /// <summary>
    /// Severity of a log entry. Erroneous, Information and Log are other names of the three
    /// severities; the order Error, Warning, Info is the order in which a log shows them.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Erroneous = Error,
        Warning = 1,
        Info = 2,
        Information = Info,
        Log = Info
    }
}
