/*
 * Warns when a PIM frequency trace's End does not exactly equal the configured IMx test time. The
 * warning carries a trace drawing with no error areas.
 */
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using CheckerKonfigurator;

namespace Checker_Plugin
{
    internal static class PimFrequencyMesszeitPrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // The comparison is exact double equality, so any difference, however small, triggers
            // the warning. The cast requires a TracePIMFrequency.
            if (!(((TracePIMFrequency)trace).End == kundenDaten.Pimdaten.PimIMxTestzeit))
            {
                Loggen(trace,kundenDaten, logger);
            }
            
        }
        private static void Loggen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
            var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Falsche Test Zeit ", "", "de"), LogType.Warning, traceZeichnung);
            logger.Append(customLogItem);
        }
    }
}
