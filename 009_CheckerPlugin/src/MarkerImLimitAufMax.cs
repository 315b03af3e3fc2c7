using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using System;
using System.Collections.Generic;

namespace Checker_Plugin
{
    /// <summary>
    /// Setzt die Markierung in den Trace entsprechend den Limits
    /// </summary>
    internal static class MarkerImLimitAufMax
    {
        /// <summary>
        /// For each switched-on limit, places a marker at its highest dB point, skipping
        /// interference indices.
        /// </summary>
        public static void Setzen(Trace trace, List<int> einstreuungsListe, Kundendaten kundenDaten)
        {
            List<Marker> markerListe = new List<Marker>();
            int i = 0;
            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn) continue;//ist das Limit deaktiviert, soll es übersprungen werden
                int start = Umrechnungen.WertNachPoint(trace, limit.Start);
                int stop = Umrechnungen.WertNachPoint(trace, limit.End);
                double max = double.MinValue;
                // i = -1 marks that no usable point was found, for example when every point is
                // interference. No marker is added then.
                i = -1;
                // The range includes stop. An index equal to Count is skipped, so a limit ending
                // at the trace end does not go out of range.
                for (int aktuellerPointIndex = start; aktuellerPointIndex <  stop + 1; aktuellerPointIndex++)
                {
                    if (aktuellerPointIndex == trace.GammaPoints.Count) continue;
                    // Unlike the other checks, this uses GammaNachDB and not the mode-dependent
                    // conversion.
                    double GammaPointInDb = Umrechnungen.GammaNachDB(trace.GammaPoints[aktuellerPointIndex]);

                    if (GammaPointInDb > max) //wenn der PunktWert im DB größer als MaxWert...
                    {
                        // The interference test only runs for a new maximum candidate.
                        // Interference points never become the maximum.
                        bool ergebnis = TestAufEinstreuung(aktuellerPointIndex, einstreuungsListe);
                        if (!ergebnis)
                        {
                            max = GammaPointInDb;
                            i = aktuellerPointIndex;
                        }
                    }
                }
                if (i > -1)
                {
                    Marker neuerMarker = MarkerErzeugen(kundenDaten, trace, i, limit);
                    markerListe.Add(neuerMarker);
                }
            }
            if (markerListe.Count > 0) trace.Markers.AddRange(markerListe);
        }

        private static Marker MarkerErzeugen(Kundendaten kundenDaten, Trace trace, int index, Limit limit)
        {
            double start = 0;
            double stop = 0;
            string markerName = MarkerNameErzeugen(limit, kundenDaten, ref start, ref stop);
            Marker neuerMarker = new Marker(markerName, trace, index);
            // If the computed position falls outside the limit's frequency range, the marker is
            // moved one point inward. start and stop stay 0 when no customer range matched.
            if (neuerMarker.PositionErrechnet > stop)
            {
                neuerMarker = new Marker(markerName, trace, index - 1);
            }
            if (neuerMarker.PositionErrechnet < start)
            {
                neuerMarker = new Marker(markerName, trace, index + 1);
            }
            return neuerMarker;
        }


        private static string MarkerNameErzeugen(Limit limit, Kundendaten kundenDaten, ref double start, ref double stop)
        {
            int ii = 0;
            bool fehlerNummer = false;
            // The first customer range that fully contains the limit sets the marker name and the
            // start and stop range.
            foreach (RTLlimitFrequenzen limitNumber in kundenDaten.RTLdaten.RtlLimitFrequenzen)//durchläuft Datenbankfrequenz
            {

                if (limit.Start >= limitNumber.F1 && limit.End <= limitNumber.F2) //prüft, ob das Limit im Bereich liegt
                {
                    start = limit.Start;
                    stop = limit.End;
                    fehlerNummer = true;
                    break;
                }
                ii++;
            }
            string markerName = "";

            if (fehlerNummer)
            {
                // After a break, ii is always a valid index into RtlLimitFrequenzen.
                if (ii <= kundenDaten.RTLdaten.RtlLimitFrequenzen.Count - 1)
                {
                    // An empty text falls back to "Max Wert" plus the range name. If no range
                    // matches, the name is just "Max Wert".
                    if (kundenDaten.RTLdaten.RtlLimitFrequenzen[ii].TextMaxMarker == "")
                    {
                        markerName = GlobalTranslatorService.Translate("Max Wert", "", "de") + " " + kundenDaten.RTLdaten.RtlLimitFrequenzen[ii].Bereich;
                    }
                    else markerName = kundenDaten.RTLdaten.RtlLimitFrequenzen[ii].TextMaxMarker;
                }
            }
            else markerName = GlobalTranslatorService.Translate("Max Wert", "", "de");



            return markerName;
        }

        /// <summary>
        /// Prüft'ns ob der Index in der Einstreuungsliste steht. Wenn ja wird true, sonst false zurückgegeben
        /// </summary>
        /// <param name="pointIndex">
        /// Der zu untersuchende Gamma-Wert wird mittels sienem Index geprüft.
        /// </param> 
        /// <param name="einstreuungsListe">
        /// Die Einstreuungsliste zum Prüfen.
        /// </param> 
        /// <returns>
        /// Das Ergebnis
        /// </returns> 
        private static bool TestAufEinstreuung(int pointIndex, List<int> einstreuungsListe)
        {
            // This is a linear search, so cost grows with the list length for every candidate
            // point.
            foreach (int index in einstreuungsListe)
            {
                if (pointIndex == index)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
