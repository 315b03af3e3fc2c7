/*
 * Logs an error when a DTF trace uses windowing mode _60, Maximum or _2.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüfen ob Windowing anders als 5 ist.
    /// </summary>
    internal static class WindowingPrüfen
    {
        /// <summary>
        /// Prüfen ob Windowing anders als 5 ist.
        /// </summary>
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            if (trace.DTFWindowingMode != DTFWindowingModes._5)
            {
                // The crossed-out drawing is built for every mode other than _5.
                object traceZeichnung = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));

                // Only these three modes are logged; any other mode besides _5 produces no entry.
                if (trace.DTFWindowingMode == DTFWindowingModes._60 || trace.DTFWindowingMode == DTFWindowingModes.Maximum || trace.DTFWindowingMode == DTFWindowingModes._2)
                {
                    logger.AppendError(
                        trace.Name,
                        MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Falsches Windowing.", "", "de"),
                        traceZeichnung);
                }
            }
        }
    }
}
