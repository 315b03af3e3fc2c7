/*
 * Compares the trace's scale top and bottom with the customer's values for its measurement mode
 * and logs a separate warning for each value that differs.
 */
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class TopBottomÜberprüfen
    {
        public static void Prüfen(Trace trace, CheckerKonfigurator.Kundendaten kundenDaten, ILogger logger)
        {
            double topWert = 0;
            double bottomWert = 0;

            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.CL:
                    topWert = kundenDaten.CLdaten.ClTop;
                    bottomWert = kundenDaten.CLdaten.ClBottom;
                    break;
                case MeasurementModes.DTF:
                    topWert = kundenDaten.DTFdaten.DtfTop;
                    bottomWert = kundenDaten.DTFdaten.DtfBottom;
                    break;
                case MeasurementModes.RTL:
                    // RtlTop and RtlBottom are read with .Value, which throws
                    // InvalidOperationException when they hold no value.
                    topWert = kundenDaten.RTLdaten.RtlTop.Value;
                    bottomWert = kundenDaten.RTLdaten.RtlBottom.Value;
                    break;
                case MeasurementModes.TIME:
                    topWert = kundenDaten.TimeBasedaten.TimeBaseTop;
                    bottomWert = kundenDaten.TimeBasedaten.TimeBaseBottom;
                    break;
                case MeasurementModes.PIM_VS_IM_FREQUENZ:
                    topWert = kundenDaten.Pimdaten.PimVsTimeTop;
                    bottomWert = kundenDaten.Pimdaten.PimVsTimeBottom;
                    break;
                // PIM_IM_VS_TIME and other modes keep 0 for both values, so any bottom other than
                // 0 is reported.
                default:
                    //Falls LeakNG dazukommen sollte, muss hier implementiert werden.
                    break;
            }

            // A top of exactly 1 is never reported. Otherwise the values must match exactly; for
            // example, a configured 0 against a trace top of 0.5 gives a warning.
            if (trace.ScaleTop != 1 && trace.ScaleTop != topWert)
            {
               TopBottomLogger.Logger(kundenDaten, logger, trace, "Top überprüfen");
            }

            if (trace.ScaleBottom != bottomWert)
            {
                TopBottomLogger.Logger(kundenDaten, logger, trace, "Bottom überprüfen");
            }
        }
    }
}
