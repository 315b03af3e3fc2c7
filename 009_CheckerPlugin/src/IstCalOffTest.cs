/*
 * Adds a warning to the logger when the trace has no valid calibration, prefixed with the trace's
 * measurement-mode label; calibrated traces produce no entry.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class IstCalOffTest
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {            
            if (!trace.Cal)
            {                
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + Calvitro.GlobalTranslatorService.Translate("Keine gültige Kalibrierung", "", "de"), LogType.Warning, trace));
            }            
        }        
    }
}
