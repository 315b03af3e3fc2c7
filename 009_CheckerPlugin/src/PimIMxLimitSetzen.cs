/*
 * Creates IMx limit lines on a PIM frequency trace from the customer's frequency-limit table, but
 * only when the trace has no limits yet. Every table entry whose F1 and F2 lie within the trace's
 * two carrier frequencies yields a horizontal limit across the whole trace, from Start to End.
 * Several matching entries therefore give several limits.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using System.Collections.Generic;

namespace Checker_Plugin
{
    /// <summary>
    /// Setzt die PiMIMx Limit entsprechend der Anforderungskriterien
    /// </summary>
    internal static class PimIMxLimitSetzen
    {
        public static void Setzen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            HashSet<double> LimitValues = new HashSet<double>();
            List<Limit> LimitListe = new List<Limit>();
            double limit = 0;

            if (trace.Limits.Count == 0)
            {
                foreach (PIMlimitFrequenzen pIMlimitFrequenzen in kundenDaten.Pimdaten.PimLimitFrequenzen)
                {
                    // In dBc mode the output power is subtracted from the configured value: a
                    // limit of -150 with an output power of 43 becomes a line at -193.
                    if (trace.MeasurementMode.Mode == MeasurementModes.PIM_Freq_IMx_DBm) limit = (double)pIMlimitFrequenzen.Limit;
                    if (trace.MeasurementMode.Mode == MeasurementModes.PIM_Freq_IMx_DBc) limit = (double)pIMlimitFrequenzen.Limit - ((TracePIMFrequency)trace).OutputPower;

                    // Dividing the trace frequencies by 1e6 puts them on the scale that the
                    // table's F1 and F2 are compared on; for example, 925000000 becomes 925.
                    if (pIMlimitFrequenzen.F1 >= ((TracePIMFrequency)trace).Frequency1 / 1e6
                        && pIMlimitFrequenzen.F2 <= ((TracePIMFrequency)trace).Frequency2 / 1e6)
                    {
                        Limit neuesLimit = new Limit(GlobalTranslatorService.Translate("IM X Limit", "", "de"), trace);
                        neuesLimit.StartHeight = limit;
                        neuesLimit.EndHeight = limit;
                        neuesLimit.Start = trace.Start;
                        neuesLimit.End = trace.End;
                        neuesLimit.IsOn = true;
                        LimitListe.Add(neuesLimit);
                    }
                }
            }
            trace.Limits.AddRange(LimitListe);
        }
    }
}
