/*
 * Warns when a PIM frequency trace's output power differs from the configured IMx output power, or
 * when its power is off.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class PimOutputPowerPrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Both checks run independently, so a wrong power that is also switched off logs two
            // identical warnings. The power comparison is exact double equality.
            if (!(((TracePIMFrequency)trace).OutputPower == kundenDaten.Pimdaten.PimIMxOutputpower))
            {
                Loggen(trace, kundenDaten, logger);
            }
            if (!((TracePIMFrequency)trace).PowerOn)
            {
                Loggen(trace, kundenDaten, logger);
            }

        }
        private static void Loggen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
            var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Falsche Ausgangsleistung ", "", "de"), LogType.Warning, traceZeichnung);
            logger.Append(customLogItem);
        }
    }
}
