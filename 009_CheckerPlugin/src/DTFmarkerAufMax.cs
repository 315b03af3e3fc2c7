/*
 * Moves each enabled marker onto a local maximum of the gamma curve in dB. A marker already on a
 * peak is left alone. Any other marker is repeatedly moved to the highest sample within ten
 * samples either side of it. This is tried at most ten times and stops as soon as
 * PrüfenObMarkerAufMax accepts the new position.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class DTFmarkerAufMax
    {
        public static void Do(Trace trace, Kundendaten kundendaten)
        {
            foreach (Marker m in trace.Markers)
            {
                if (!m.IsOn)
                {
                    continue;
                }

                if(PrüfenObMarkerAufMax(m, trace))
                {
                    continue;
                }

                int fenster = 10;
                double wert = double.MinValue;
                int neuerIndex = 0;
                double temp = 0;
                bool prüfenAufMax = true;
                int schleifenZähler = 0;

                while (prüfenAufMax)
                {
                    wert = double.MinValue;
                    neuerIndex = 0;
                    temp = 0;

                    int nachindex = m.Position;
                    int fensterStart = nachindex - fenster;


                    // The window runs from Position − 10 up to Position + 9, and indices outside
                    // the gamma list are skipped. Each pass re-centres on the new position, so the
                    // marker can climb in steps.
                    for (int i = fensterStart; i < nachindex + fenster; i++)
                    {
                        if (i < 0 || i > trace.GammaPoints.Count-1)
                            continue;

                        temp = Umrechnungen.GammaNachDB(trace.GammaPoints[i]);

                        if (temp > wert)
                        {
                            wert = temp;
                            neuerIndex = i;
                        }
                    }
                    // neuerIndex starts at 0, so if no window index is valid the marker lands on
                    // sample 0.
                    m.Position = neuerIndex;

                    if(PrüfenObMarkerAufMax(m,trace))
                    {
                        prüfenAufMax = false;
                    }
                    else
                    {
                        schleifenZähler++;
                        // After ten unsuccessful passes the marker keeps its last position even
                        // though it is not a peak.
                        if(schleifenZähler == 10) prüfenAufMax = false;
                    }
                }              
            }
        }

        private static bool PrüfenObMarkerAufMax(Marker marker , Trace trace)
        {
            bool oMaxAentdeckt = false;         

            // The first and last samples lack a neighbour, so a marker there never counts as a
            // peak.
            if (marker.Position < 1 || marker.Position > trace.GammaPoints.Count -2)
            {
                return false;
            }

            double wert0 = Umrechnungen.GammaNachDB(trace.GammaPoints[marker.Position]);
            double wert1 = Umrechnungen.GammaNachDB(trace.GammaPoints[marker.Position -1]);
            double wert2 = Umrechnungen.GammaNachDB(trace.GammaPoints[marker.Position +1]);

            if (wert1 <= wert0 && wert2 <= wert0) oMaxAentdeckt = true;
            // A flat run, where both neighbours equal the centre, is rejected. One equal neighbour
            // still counts: for example, values −3, −2, −2 accept the middle sample.
            if (wert1 == wert0 && wert2 == wert0) oMaxAentdeckt = false;

            return oMaxAentdeckt;

        }
            
    }
}
