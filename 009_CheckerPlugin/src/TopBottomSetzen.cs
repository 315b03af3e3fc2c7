namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;

    /// <summary>
    /// Sets a trace's vertical display scale from the customer's settings for its measurement mode.
    /// Modes without a case get 0 for both top and bottom. PIM over frequency reuses the PIM over
    /// time values, shifted by the trace's output power.
    /// </summary>
    internal static class TopBottomSetzen
    {
        public static void Do(Trace trace, Kundendaten kundenDaten)
        {
            double TopScale = 0.0;
            double BottomScale = 0.0;

            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.CL:
                    TopScale = kundenDaten.CLdaten.ClTop;
                    BottomScale = kundenDaten.CLdaten.ClBottom;
                    break;

                case MeasurementModes.DTF:
                    TopScale = kundenDaten.DTFdaten.DtfTop;
                    BottomScale = kundenDaten.DTFdaten.DtfBottom;
                    break;

                case MeasurementModes.RTL:
                    TopScale = (double)kundenDaten.RTLdaten.RtlTop;
                    BottomScale = (double)kundenDaten.RTLdaten.RtlBottom;
                    break;

                case MeasurementModes.TimeBase:
                    TopScale = kundenDaten.TimeBasedaten.TimeBaseTop;
                    BottomScale = kundenDaten.TimeBasedaten.TimeBaseBottom;
                    break;

                case MeasurementModes.PIMTrend:
                    TopScale = kundenDaten.Pimdaten.PimVsTimeTop;
                    BottomScale = kundenDaten.Pimdaten.PimVsTimeBottom;
                    break;

                case MeasurementModes.PIMFrequency:
                    // The cast requires a PIM-frequency trace to be a TracePIMFrequency. Otherwise
                    // it throws InvalidCastException. For example, a top of -60 with output power
                    // 43 gives -103.
                    TopScale = kundenDaten.Pimdaten.PimVsTimeTop - ((TracePIMFrequency)trace).OutputPower;
                    BottomScale = kundenDaten.Pimdaten.PimVsTimeBottom - ((TracePIMFrequency)trace).OutputPower;
                    break;
            }

            // Both values are always written, so an earlier scale is overwritten even for unlisted
            // modes.
            trace.ScaleBottom = BottomScale;

            trace.ScaleTop = TopScale;
        }
    }
}
