/*
 * Reclassifies an RTL trace as a CL measurement when its mean level in dB is above the configured
 * threshold. This happens only when limits and markers are set and the CL conversion option is on.
 * Changing MeasurementMode affects later mode-dependent steps, such as TopBottomSetzen.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;

    internal static class RtlClUmwandlung
    {
        public static void Umwandeln(Kundendaten kundenDaten, Trace trace)
        {
            // RTL Messung als CL Messung umwandeln.
            if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen && kundenDaten.RTLdaten.RtlClUmrechnung)
            {
                double summe = 0.0;

                foreach (double gammaPunkt in trace.GammaPoints)
                {
                    summe += Umrechnungen.GammaNachDB(gammaPunkt);
                }

                // With no points, 0/0 gives NaN, and the comparison is false, so the mode stays
                // unchanged.
                if (summe / trace.GammaPoints.Count > kundenDaten.RTLdaten.RtlClUmwandlungAbWertX)
                {
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.CL);
                }
            }
        }
    }
}
