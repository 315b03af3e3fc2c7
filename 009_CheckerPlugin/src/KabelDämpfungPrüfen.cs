/*
 * Flags a cable-loss value that does not fit the measurement type with an error entry and a
 * strike-through drawing.
 */
using System;
using Calvitro.Logging;
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class KabelDämpfungPrüfen
    {
        public static void PrüfenDTF(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Only when both bounds are non-zero is CableLoss range-checked. Values exactly on a
            // bound pass.
            if (kundenDaten.DTFdaten.DftKabelwerteMaxDbProMeter != 0 &&
                kundenDaten.DTFdaten.DftKabelwerteMinDbProMeter != 0)
            {
                if (trace.CableLoss > kundenDaten.DTFdaten.DftKabelwerteMaxDbProMeter
                    || trace.CableLoss < kundenDaten.DTFdaten.DftKabelwerteMinDbProMeter)
                {
                    LoggerText(trace, kundenDaten, logger);
                }
            }
            // When the bounds sum to zero, for example both 0, any non-zero CableLoss is flagged.
            // One zero bound with a non-zero sum triggers neither check.
            if (kundenDaten.DTFdaten.DftKabelwerteMaxDbProMeter + kundenDaten.DTFdaten.DftKabelwerteMinDbProMeter == 0)
            {
                if (trace.CableLoss != 0)
                {
                    LoggerText(trace, kundenDaten, logger);
                }
            }
        }

        public static void PrüfenTimeBase(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Time-base measurements must have a cable loss of zero or below.
            if (trace.CableLoss > 0)
                LoggerText(trace, kundenDaten, logger); 
        }

        private static void LoggerText(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            Object user = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));

            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Falsche Kabeld."), LogType.Error, user));
        }
    }
}
