/*
 * Logs an information entry when a PIM frequency trace reports no valid calibration; otherwise it
 * does nothing.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüft ob IstPIMcalOnoff gültig ist
    /// </summary>
    internal static class IstPIMcalOnoff
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger) 
        {
            // The cast throws InvalidCastException unless the trace is a TracePIMFrequency, so
            // only PIM frequency traces may be passed in.
            if (!((TracePIMFrequency)trace).Cal)
            {
                var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Keine gültige Kalibrierung", "", "de"),  LogType.Information, trace);
                logger.Append(customLogItem);
            }
        }
    }
}
