/*
 * Adds a "MAX Kabel" marker at the highest gamma peak in dB that lies before the last enabled
 * marker and has no marker nearby. The marker is coloured with the dark theme's GammaMaxMarker
 * colour. Peaks are found by comparing each sample with the samples half a peak width before and
 * after it, with a minimum distance of 5. If no peak qualifies, ZufälligeMarkerZuweisung supplies
 * a position and sets the trace's Bemerkung.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class KabelMaxMarkerHinzufügen
    {
        public static void Do(Trace trace, Kundendaten kundenDaten)
        {
            // At least two markers must exist, whether switched on or not.
            if (kundenDaten.DTFdaten.DtfSchlechtesterKabelwertMarkieren && trace.Markers.Count > 1)
            {
                Calvitro.Gamma.ThemeDark themeDerTraceDarsellung = new Calvitro.Gamma.ThemeDark(true);
                System.Drawing.Color maxMarkerFarbe = themeDerTraceDarsellung.GammaMaxMarker;
                Marker maxMarker = MarkerSchlechtesterKabelwertHinzufügenOhneAdapterGemessen(trace);
                maxMarker.Farbe = maxMarkerFarbe;
                trace.Markers.Add(maxMarker);
            }
        }

        /// <summary>
        /// Both values start at 0 in the caller, so the last index becomes the furthest enabled
        /// marker. The first only changes if a marker has a negative position.
        /// </summary>
        private static void StartStopIndex(Trace trace, ref int positionLetzterMarker, ref int positionErsterMarker)
        {
            foreach (Marker m in trace.Markers)
            {
                if (!m.IsOn)
                {
                    continue;
                }
                if (m.Position < positionErsterMarker) positionErsterMarker = m.Position;
                if (m.Position > positionLetzterMarker) positionLetzterMarker = m.Position;
            }
        }

        private static Marker MarkerSchlechtesterKabelwertHinzufügenOhneAdapterGemessen(Trace trace)
        {
            int positionMaxMarker = -1;

            int positionLetzterMarker = 0;
            int positionErsterMarker = 0;
            // Example: a peak width of 14 gives 7, while a width of 6 gives 3, which is raised to
            // 5.
            int markerTestSpanne = DTFpeakBreite.Peakbreite(trace) / 2;

            if (markerTestSpanne < 5)
                markerTestSpanne = 5;

            StartStopIndex(trace, ref positionLetzterMarker, ref positionErsterMarker);

            double maxWert = double.MinValue;
            // The loop bounds keep index ± span inside 0 to the last marker. Example: span 5 and
            // last marker 100 scan indices 5 to 94, reading samples 0 to 99.
            for (int index = markerTestSpanne; index < positionLetzterMarker - markerTestSpanne; index++)
            {
                double wert0 = Umrechnungen.GammaNachDB(trace.GammaPoints[index - markerTestSpanne]);
                double wert1 = Umrechnungen.GammaNachDB(trace.GammaPoints[index]);
                double wert2 = Umrechnungen.GammaNachDB(trace.GammaPoints[index + markerTestSpanne]);

                // The sample must be strictly higher than both comparison samples to count as a
                // peak.
                if (wert0 < wert1 && wert2 < wert1)
                {
                    if (!MarkerAufPeakVorhanden(trace, index, markerTestSpanne, positionLetzterMarker))
                        if (wert1 > maxWert)
                        {
                            maxWert = wert1;
                            positionMaxMarker = index;
                        }
                }
            }
            // -1 means the scan found no peak free of markers, including when the scan range is
            // empty.
            if (positionMaxMarker == -1)
            {
                positionMaxMarker = ZufälligeMarkerZuweisung(positionLetzterMarker, positionErsterMarker, trace);
            }
            return new Marker(GlobalTranslatorService.Translate("( MAX Kabel )"), trace, positionMaxMarker);
        }

        /// <summary>
        /// Starts at half the distance between the first and last marker indices. While that
        /// position exceeds 30, every marker sitting exactly on it moves it back by 30, wrapping to
        /// the last sample if it drops below zero.
        /// </summary>
        static int ZufälligeMarkerZuweisung(int positionLetzterMarker, int positionErsterMarker, Trace trace)
        {
            int positionMitte = (positionLetzterMarker - positionErsterMarker) / 2;

            bool whileBool = true;
            bool mittigeunzugewiesen = false;
            int counter = 0;
            // Without any collision the loop ends after one pass. After a collision it repeats
            // until the counter exceeds 100.
            while (whileBool)
            {
                counter++;
                if (counter > 100) whileBool = false;
                if (positionMitte > 30)
                {
                    // i is not used, so the marker scan repeats 60 times per pass, and each
                    // repetition can shift the position again.
                    for (int i = positionMitte - 30; i < positionMitte + 30; i++)
                    {
                        foreach (Marker m in trace.Markers)
                        {
                            if (m.Position == positionMitte)
                            {
                                positionMitte -= 30;
                                mittigeunzugewiesen = true;
                            }
                            if (positionMitte < 0) positionMitte = trace.GammaPoints.Count - 1;
                        }
                    }
                }
                if (!mittigeunzugewiesen) whileBool = false;
            }
            // The remark is set every time this fallback runs.
            trace.Bemerkung = GlobalTranslatorService.Translate("Kein max Marker Wert zu identifizieren");

            return positionMitte;
        }

        /// <summary>
        /// Returns true when any marker lies in the range index − span up to index + span,
        /// exclusive. Below span the range 0 to span is checked instead, and from the last marker
        /// index on nothing is checked.
        /// </summary>
        static bool MarkerAufPeakVorhanden(Trace trace, int index, int markerTestSpanne, int positionLetzterMarker)
        {
            foreach (Marker m in trace.Markers)
            {
                if (markerTestSpanne <= index && index < positionLetzterMarker)
                {
                    for (int check = index - markerTestSpanne; check < index + markerTestSpanne; check++)
                    {
                        if (m.Position == check) return true;
                    }
                }
                else
                {
                    if (index < markerTestSpanne)
                    {
                        for (int check = 0; check < markerTestSpanne; check++)
                        {
                            if (m.Position == check) return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
