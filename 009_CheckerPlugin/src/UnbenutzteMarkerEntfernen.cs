/*
 * Removes every switched-off marker from the trace, walking backwards so removals do not shift
 * indices still to be visited.
 */
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class UnbenutzteMarkerEntfernen
    {
        public static void Do(Trace trace)
        {
            for (int counter = trace.Markers.Count - 1; counter >= 0; counter--)
            {
                if (!trace.Markers[counter].IsOn)
                    trace.Markers.RemoveAt(counter);
            }
        }
    }
}
