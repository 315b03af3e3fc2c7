/*
 * Logs an error with a strike-through drawing when the trace's relative propagation velocity does
 * not fit the measurement type.
 */
using System;
using Calvitro.Logging;
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class VerkürzungsFaktorPrüfen
    {
        public static void PrüfenDTF(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // For DTF the value must lie within the configured bounds, and values equal to a bound
            // pass.
            if (trace.RelativePropagationVelocy > kundenDaten.DTFdaten.DftKabelwerteMaxPropVel||
                trace.RelativePropagationVelocy < kundenDaten.DTFdaten.DftKabelwerteMinPropVel)
            {
                LoggerText(trace, kundenDaten, logger);
            }
        }


        public static void PrüfenTimeBase(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Time-base measurements require exactly 1. The comparison is exact, so 0.9999 is
            // flagged.
            if (trace.RelativePropagationVelocy != 1)
            {
                LoggerText(trace, kundenDaten, logger);
            }
        }

        private static void LoggerText(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            Object user = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));

            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Falscher Verk. Faktor."), LogType.Error, user));
        }
    }
}
