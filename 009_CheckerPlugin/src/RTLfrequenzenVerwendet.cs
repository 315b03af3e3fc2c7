using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using System;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüft'ns ob die TRace mit einer Frequenzstart- und Stop Frequenz verwendet wurde welche bei DTF verwendet wurden.
    /// </summary>
    internal static class RTLfrequenzenVerwendet
    {
        /// <summary>
        /// Prüft'ns ob die TRace mit einer Frequenzstart- und Stop Frequenz verwendet wurde welche bei DTF verwendet wurden.
        /// </summary>
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // The first customer frequency pair that matches is enough to report the trace.
            bool rtlFrequenzGefunden = false;
            foreach (RTLfrequenzen frequenz in kundenDaten.RTLdaten.RtlFrequenzen)
            {
                // Both start and stop are rounded to whole units, so sub-unit differences still
                // match. The non-short-circuit & evaluates both sides, which is harmless here.
                if (Math.Round(trace.StopFrequency,0) == Math.Round(frequenz.F2,0) & Math.Round(trace.StartFrequency,0) == Math.Round(frequenz.F1,0))
                {
                    rtlFrequenzGefunden = true;
                    break;
                }
            }
            if (rtlFrequenzGefunden)
            {
                // The picture shows the measurement crossed out, marking it as unusable.
                object traceZeichnung = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));
                var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate(" Return Loss Frequenzparameter bei DTF verwendet.", "", "de"), LogType.Information, traceZeichnung);
                logger.Append(customLogItem);
            }
        }
    }
}
