/*
 * Warns about every limit on a PIM trace whose height does not match a value from the customer's
 * frequency-limit table. It reverses the dBc conversion done when the limits were set, so a line
 * drawn at -193 dBc with an output power of 43 is looked up as -150.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using System.Collections.Generic;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüft'ns obLimitlinienhöhe stimmt.
    /// </summary>
    internal static class PimImLimitlinieHöhePrüfen
    {
        /// <summary>
        /// Prüft’ns obLimitlinienhöhe stimmt.
        /// </summary>
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            bool fehler = false;
            HashSet<double> LimitValues = new HashSet<double>();
            foreach (PIMlimitFrequenzen pIMlimitFrequenzen in kundenDaten.Pimdaten.PimLimitFrequenzen)
            {
                LimitValues.Add((double)pIMlimitFrequenzen.Limit);
            }

            foreach (Limit limit in trace.Limits)
            {
                if (!kundenDaten.Pimdaten.PimDBcInDbmUmwandeln)
                {
                    // Without dBm conversion the trace is in dBc, so adding the output power turns
                    // the height back into the table's value. The lookup is exact double equality.
                    if (!LimitValues.Contains(limit.StartHeight + ((TracePIMFrequency)trace).OutputPower)) fehler = true;
                }
                else
                {
                    if (!LimitValues.Contains(limit.StartHeight)) fehler = true;
                }

                if (fehler)
                {
                    object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, null, null));
                    var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Limit überprüfen.", "", "de"), LogType.Warning, traceZeichnung);
                    logger.Append(customLogItem);
                    // Resetting the flag lets each limit be judged on its own, which gives one
                    // warning per mismatching limit.
                    fehler = false;
                }
            }
        }
    }
}
