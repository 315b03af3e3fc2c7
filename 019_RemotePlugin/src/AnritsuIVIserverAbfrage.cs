using System.Diagnostics;

namespace Remote_Plugin
{
    /// <summary>
    /// The MS46121 is driven through the vendor's IVI server, a separate process on this PC.
    /// </summary>
    internal static class AnritsuIVIserverAbfrage
    {
        public static bool AnritsuIVIserverGestartet(string prozessName)
        {
            return Process.GetProcessesByName(prozessName).Length > 0;
        }
    }
}
