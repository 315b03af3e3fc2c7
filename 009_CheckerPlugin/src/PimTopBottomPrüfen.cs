/*
 * Compares the trace's scale top and bottom with the configured PIM top and bottom values, and
 * logs at most one warning when either differs.
 */
using Calvitro.Gamma;
using Calvitro.Logging;
using CheckerKonfigurator;
using Calvitro;

namespace Checker_Plugin
{
    internal static class PimTopBottomPrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            bool fehler = false;
            //Top - Botts prüfen
            if (trace.MeasurementMode.Mode == MeasurementModes.PIM_Freq_IMx_DBm)
            {
                // In dBm mode the scale values are compared directly.
                if (kundenDaten.Pimdaten.PimVsTimeTop != trace.ScaleTop) // prüft'ns ob PIMvsTime Top gleich Tracetop ist
                {
                    fehler = true;
                }
                if (kundenDaten.Pimdaten.PimVsTimeBottom != trace.ScaleBottom)
                {
                    fehler = true;
                }
            }
            else
            {

                // Any other mode is treated as dBc, and the cast needs a TracePIMFrequency. Adding
                // the output power moves the scale into dBm, so a top of -40 with an output power
                // of 43 is compared as 3.
                if (kundenDaten.Pimdaten.PimVsTimeTop != trace.ScaleTop + ((TracePIMFrequency)trace).OutputPower) // prüft'ns ob PIMvsTime Top gleich Tracetop ist
                {
                    fehler = true;
                }
                if (kundenDaten.Pimdaten.PimVsTimeBottom != trace.ScaleBottom + ((TracePIMFrequency)trace).OutputPower)
                {

                    fehler = true;
                }
            }
            // Both mismatches share one flag, so a wrong top and a wrong bottom together still
            // give a single entry.
            if (fehler)
            {
                object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
                var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Top/Bottom überprüfen.", "", "de"), LogType.Warning, traceZeichnung);
                logger.Append(customLogItem);
            }
        }
    }

}
