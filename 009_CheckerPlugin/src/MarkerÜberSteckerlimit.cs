/*
 * Checks every enabled marker on a DTF trace against the connector transition limit. For each
 * marker whose dB value lies above it, one information entry is logged with a drawing of the
 * marked area. The area starts as ten points on either side of the marker, is clamped to the
 * trace, and is then handed to FehlerIndexFinden to settle its maximum and minimum indexes. Each
 * exceeding marker gets its own single-entry error list and log item.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using System.Collections.Generic;

namespace Checker_Plugin
{
    internal static class MarkerÜberSteckerlimit
    {
        
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            foreach (Marker marker in trace.Markers)
            {
                if (marker.IsOn)
                {
                    double markerWert = MarkerWertausPoint(marker, trace);
                    if (markerWert > kundenDaten.DTFdaten.DtfLimitÜbergangDTF)
                    {
                        List<Fehler> AlleFehler = new List<Fehler>();

                        Fehler neuerFehler = new Fehler();
                        // Example with 100 points: a marker at 5 gives an area from 0 to 15 after
                        // clamping, and a marker at 95 gives 85 to 99.
                        neuerFehler.StartIndex = marker.Position - 10;
                        neuerFehler.EndeIndex = marker.Position + 10;
                        FehlerRangeKontrolle(neuerFehler, trace);

                        FehlerIndexFinden.FehlerMaxIndexFinden(neuerFehler, trace);
                        FehlerIndexFinden.FehlerMinIndexFinden(neuerFehler, trace);

                        AlleFehler.Add(neuerFehler);

                        object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, AlleFehler, null));

                        var customLogItem = new LogItem(trace.Name, MessmodusToString.ToString(trace) +
                            GlobalTranslatorService.Translate("Steckerlimit überschritten", "", "de"), LogType.Information, traceZeichnung);
                        logger.Append(customLogItem);
                    }
                }
            }
        }
        private static double MarkerWertausPoint(Marker marker, Trace trace)
        {
            // Position is used directly as an index into GammaPoints, so each enabled marker must
            // lie within the trace's points.
            return Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[marker.Position], trace);
        }
        /// <summary>
        /// Both ends are held between 0 and Count - 1, the last valid point index.
        /// </summary>
        private static void FehlerRangeKontrolle(Fehler fehler, Trace trace)
        {
            if (fehler.StartIndex < 0) fehler.StartIndex = 0;
            if (fehler.StartIndex > trace.GammaPoints.Count - 1) fehler.StartIndex = trace.GammaPoints.Count - 1;
            if (fehler.EndeIndex < 0) fehler.EndeIndex = 0;
            if (fehler.EndeIndex > trace.GammaPoints.Count - 1) fehler.EndeIndex = trace.GammaPoints.Count - 1;
        }
    }
}
