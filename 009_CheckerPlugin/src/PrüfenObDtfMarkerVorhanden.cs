using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüft’ns ob DTF Marker vorhanden sind.
    /// </summary>
    internal static class PrüfenObDtfMarkerVorhanden
    {
        /// <summary>
        /// Prüft’ns ob DTF Marker vorhanden sind.
        /// </summary>
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Only an empty marker list is reported. Switched-off markers still count as present.
            if (trace.Markers.Count == 0)
            {
                // There is no error list, so the picture shows the trace without marked ranges.
                object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
                var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate(" Marker fehlen", "", "de"), LogType.Information, traceZeichnung);
                logger.Append(customLogItem);
            }
        }
    }
}
