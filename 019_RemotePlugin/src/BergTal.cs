/*
 * Finds the highest (Berg) or lowest (Tal) point of the current measurement curve and puts a
 * marker on it. It returns that point's value as text with its unit. The search covers the windows
 * of the switched-on limits whose start differs from their stop; when there are none, it covers
 * the whole curve. Limit bounds are turned into point indices over the distance axis 0..D2 in DTF
 * and Time modes, and over F1..F2 otherwise.
 */
using Calvitro.Gamma;
using System;

namespace Remote_Plugin
{
    public static class BergTal
    {
        /// <summary>
        /// Returns an empty string when the mode is Aus. Otherwise it moves the marker to the found
        /// point, then formats that point's converted value with two decimals, followed by a space
        /// and the unit.
        /// </summary>
        public static string BergTalBearbeitung(Messkurven messKurven, MarkerLimit markerLimit, Data data, bool angehalten)
        {
            if (data.Enums.BergTal == MessmodusEnums.BergTal.Aus)
            {
                return "";
            }
            int pos = 0;
            double max = 0;
            string einheit = "";

            float[] messKurve = MessKurvenHelfer.PassendeKurve(messKurven, data, angehalten);
            pos = LimitMessWert(messKurve, data, data.Enums.BergTal, markerLimit, angehalten);

            MarkerHelfer.PointPositionZuweisen(pos, data, markerLimit);

            max = KommastellenAbschneiden.Abschneiden(RemoteUmrechner.GammaUmrechnenMitEinheit(data.Enums.MessModus, messKurve[pos], out einheit), 1);

            return string.Format("{0:0.00}", max) + " " + einheit;
        }

        /// <summary>
        /// The comparison is done on the dB value of each gamma sample. Because the comparisons are
        /// strict, ties keep the first point. Example for Berg: dB values [-3, -1, -1] give
        /// position 1.
        /// </summary>
        public static int LimitMessWert(float[] messKurve, Data data, MessmodusEnums.BergTal bergTal, MarkerLimit markerLimit, bool angehalten)
        {
            double maxOderMin = 0; // Wert, der zum vergleichen dient.
            if (bergTal == MessmodusEnums.BergTal.Berg)
            {
                maxOderMin = Double.MinValue; // Wert, der zum vergleichen dient.
            }
            else
            {
                maxOderMin = double.MaxValue; // Wert, der zum vergleichen dient.
            }
            // Stays 1 when no point is compared, for example when a limit's start index is not
            // below its stop index.
            int pos = 1; // pos ist der Punkt (bzw.) die Position der Kurve und der zugleich der Marker ist
            bool punkteAbsuchenStart = false; // punkteAbsuchenStart wird true, wenn mindestens ein Limit an ist und das zu den Parametern "Limit Start" und das Limit Stop" passt.

            // Transmission curves use their own point count. It bounds the full-curve scan and the
            // limit-to-point mapping.
            int messPunkte = (int)data.Messgerät.Messpunkte;
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                messPunkte = (int)data.Messgerät.MesspunkteTransmission;
            }

            int absuchenStart = 0;
            int absuchenStopp = 0;


            //nach Limit überschreitungen absuchen
            if (LimitHelfer.LimitVorhanden(markerLimit, data))
            {
                for (int i = 0; i < 6; i++)
                {
                    
                    // The running extreme is not reset between limits, so the result is the
                    // extreme over all qualifying windows together. Each window is scanned from
                    // start up to, but not including, stop.
                    if (LimitHelfer.LimitIsOnAbfragen(data.Enums.MessModus, markerLimit, i) && LimitHelfer.LimitStartAbfragen(data, markerLimit, i) != LimitHelfer.LimitStopAbfragen(data, markerLimit, i))
                    {
                        punkteAbsuchenStart = true;
                        LimitStartStopPoint(data, markerLimit, i, messPunkte, ref absuchenStart, ref absuchenStopp);
                        double dB = 0;
                        for (int j = absuchenStart; j < absuchenStopp; j++)
                        {
                            dB = Umrechnungen.GammaNachDB(messKurve[j]);
                            if (bergTal == MessmodusEnums.BergTal.Berg)
                            {
                                if (dB > maxOderMin)
                                {
                                    maxOderMin = dB;
                                    pos = j;
                                }
                            }
                            else
                            {
                                if (dB < maxOderMin)
                                {
                                    maxOderMin = dB;
                                    pos = j;
                                }
                            }
                        }
                    }
                }
            }
            // Once any limit qualifies, the full scan is skipped even if that limit's window was
            // empty.
            if (!punkteAbsuchenStart)
            {
                double dB = 0;
                for (int i = 0; i < messPunkte; i++)
                {
                    dB = Umrechnungen.GammaNachDB(messKurve[i]);
                    if (bergTal == MessmodusEnums.BergTal.Berg)
                    {
                        if (dB > maxOderMin)
                        {
                            maxOderMin = dB;
                            pos = i;
                        }
                    }
                    else
                    {
                        if (dB < maxOderMin)
                        {
                            maxOderMin = dB;
                            pos = i;
                        }
                    }
                }
            }
            return pos;
        }

        /// <summary>
        /// Both indices come from the same axis bounds and point count, so start and stop can be
        /// compared with each other.
        /// </summary>
        private static void LimitStartStopPoint(Data data, MarkerLimit markerLimit, int limitIndex, int anzahlMesspunkte, ref int startPoint, ref int stopPoint)
        {
            if (data.Enums.MessModus == MessmodusEnums.Modus.DTF || data.Enums.MessModus == MessmodusEnums.Modus.Time)
            {

                startPoint = RemoteUmrechner.WertNachPoint(0, data.D2, LimitHelfer.LimitStartAbfragen(data, markerLimit, limitIndex), anzahlMesspunkte);
                stopPoint = RemoteUmrechner.WertNachPoint(0, data.D2, LimitHelfer.LimitStopAbfragen(data, markerLimit, limitIndex), anzahlMesspunkte);
            }
            else
            {
                startPoint = RemoteUmrechner.WertNachPoint(data.F1, data.F2, LimitHelfer.LimitStartAbfragen(data, markerLimit, limitIndex), anzahlMesspunkte);
                stopPoint = RemoteUmrechner.WertNachPoint(data.F1, data.F2, LimitHelfer.LimitStopAbfragen(data, markerLimit, limitIndex), anzahlMesspunkte);
            }

        }
    }
}
