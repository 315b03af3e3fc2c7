/*
 * Adds a marker at the point with the highest dB value of the trace.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    /// <summary>
    /// Setzt im PIM-IMX Trace die Markierung auf Max
    /// </summary>
    internal static class PimMarkerAufMax
    {
        public static void Setzen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            var maxMarker = new Marker(GlobalTranslatorService.Translate("Max Wert", "", "de"), trace);
            double maxWert = double.MinValue;
            int markerP = 0;
            foreach (var gammaw in trace.GammaPoints)
            {
                double gammaInDb = Umrechnungen.GammaNachDBalleMessmodi(gammaw, trace);
                // The strict comparison keeps the first of equal maxima: dB values -120, -110,
                // -110 put the marker at 1. With no points the marker is still added, without a
                // position being set here.
                if (gammaInDb > maxWert) { maxWert = gammaInDb; maxMarker.PositionUnChecked = markerP; }
                markerP++;
            }
            trace.Markers.Add(maxMarker);
        }
    }
}
