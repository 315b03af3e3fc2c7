/*
 * Finds sudden jumps between neighbouring measurement points and reports them as interference. The
 * threshold is the trace's mean neighbour difference, scaled by a factor chosen from the number of
 * smoothed peaks. Every point whose step exceeds both this threshold and a fixed cutoff gets a box
 * of about ±10 points. Overlapping boxes are merged and their indices collected. One error entry
 * with drawn rectangles is logged, and the covered indices are returned for use as limits.
 */
using Calvitro;
using Calvitro.Gamma;
using NeuronalesNetzwerk;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvitro.Logging;

namespace Checker_Plugin
{
    public static class EinstreuungOrten
    {

        // Berechnung der einstreuungshöhe
        public static List<int> Orten(Trace trace, CheckerKonfigurator.Kundendaten kundendaten, ILogger logger)
        {
            // The cutoff is 1 in every mode except CL, which lowers it to 0.07 below.
            double einstreuungCutOffHöhe = 1;

            HashSet<int> einstreuungen = new HashSet<int>();

            List<Fehler> fehlerListe = new List<Fehler>();

            //Für die CL messung wird eine niedrigere Einstreuungshöhe verwendet
            if (trace.MeasurementMode.Mode == MeasurementModes.CL)
                einstreuungCutOffHöhe = 0.07;


            //Berechnung des Kurven Durchschnittwertes
            double kurvenSteilheitsDurchschnitt = KurvenDifferenzDurchschnittErmitteln(trace);

            //Berechnung der Dämpfungsberge und Abzug der Kurvensteilheit
            int anzahlAmplituden = AnzahlAmplituden(trace);
            // Example: a CL trace with 12 peaks and a mean difference of 0.05 gets threshold 0.15.
            // A non-CL trace with 4 peaks multiplies by 3 instead.
            kurvenSteilheitsDurchschnitt *= KurvenSteilheitKorrektur(trace, anzahlAmplituden);


            // wir gehen die ganze Liste der Messwerte durch
            for (int pointIndex = 0; pointIndex < trace.GammaPoints.Count - 2; pointIndex++)
            {
                //Prüfung ob der Wert im untergrenzen Messbereich ist bei -35dB
                if (UntergrenzeUnterschritten(trace, pointIndex))
                    continue;

                //Prüfung ob Punkt höher als Kurvendifferenzen ist und höher als cut off ist
                double differenzZweiPunkte = ZweiPunktDifferenzErmitteln(trace, pointIndex, anzahlAmplituden);
                if (differenzZweiPunkte > kurvenSteilheitsDurchschnitt && differenzZweiPunkte > einstreuungCutOffHöhe)
                {
                    //Ermittelt die Start, Ende und Max Box um die Einstreuung
                    Fehler fehler = FehlerBoxErstellen(pointIndex, trace, anzahlAmplituden, einstreuungCutOffHöhe, kurvenSteilheitsDurchschnitt);

                    //Fehlerbox zur Liste hinzufügen
                    fehlerListe.Add(fehler);
                }
            }

            //Liste der gefundenen Fehler aussieben, Fehler die sehr nahe beieinanderliegen werden in einen zusammengefasst
            FehlerlisteAusdünnen(fehlerListe);

            //Fehlerbereiche merken, damit es keine Überschneidungen in den unroutinierten Aufnahmen gibt.
            EinstreuListeFürLimitSammeln(fehlerListe, einstreuungen);


            // Marker Bilden und einem Log Item für den Jobreport zuordnen
            FehlerLogging(trace, kundendaten, fehlerListe, logger);

            //liste für limits erstellen
            List<int> listeEinstreuungen = ListeEinstreuungenErstellen(einstreuungen);

            // liste mit allen einstreuungen
            return listeEinstreuungen;
        }

        /// <summary>
        /// Merges box i + 1 into box i when box i's end or maximum reaches the next box's start.
        /// The first box keeps its start and takes the second's end, the higher maximum and the
        /// lower minimum; the second box is then removed. Example: boxes 40–55 and 48–62 become
        /// 40–62.
        /// </summary>
        private static void FehlerlisteAusdünnen(List<Fehler> fehlerListe)
        {
            for (int i = 0; i < fehlerListe.Count - 1; i++)
            {
                if (fehlerListe[i].EndeIndex >= fehlerListe[i + 1].StartIndex || fehlerListe[i].MaxIndex >= fehlerListe[i + 1].StartIndex)
                {
                    fehlerListe[i].EndeIndex = fehlerListe[i + 1].EndeIndex;


                    if (fehlerListe[i + 1].MaxWertYinDB > fehlerListe[i].MaxWertYinDB)
                    {
                        fehlerListe[i].MaxWertYinDB = fehlerListe[i + 1].MaxWertYinDB;
                        fehlerListe[i].MaxIndex = fehlerListe[i + 1].MaxIndex;
                    }

                    if (fehlerListe[i + 1].MinWertYinDB < fehlerListe[i].MinWertYinDB)
                    {
                        fehlerListe[i].MinWertYinDB = fehlerListe[i + 1].MinWertYinDB;
                        fehlerListe[i].MinIndex = fehlerListe[i + 1].MinIndex;
                    }

                    fehlerListe.RemoveAt(i + 1);

                    // Setting i to −1 restarts from the first pair after each merge, because the
                    // grown box may now reach boxes it did not reach before.
                    i = -1;
                    continue;
                }
            }
        }

        /// <summary>
        /// The order of the returned indices follows HashSet enumeration, which is not guaranteed
        /// to be sorted.
        /// </summary>
        private static List<int> ListeEinstreuungenErstellen(HashSet<int> einstreuungen)
        {
            List<int> listeEinstreuungen = new List<int>();

            foreach (int einstreuung in einstreuungen)
            {
                listeEinstreuungen.Add(einstreuung);
            }

            return listeEinstreuungen;
        }

        /// <summary>
        /// Returns true when the point or either neighbour is below −35 dB, which excludes the
        /// point from detection. The first and last index lack a neighbour on one side and are
        /// never excluded.
        /// </summary>
        private static bool UntergrenzeUnterschritten(Trace trace, int pointIndex)
        {
            if (pointIndex - 1 < 0 || pointIndex + 1 > trace.GammaPoints.Count - 1)
                return false;

            double nullInDb = -35;
            //gültigkeisbereich
            if (Umrechnungen.GammaNachDB(trace.GammaPoints[pointIndex - 1]) < nullInDb) return true; ;
            if (Umrechnungen.GammaNachDB(trace.GammaPoints[pointIndex]) < nullInDb) return true; ;
            if (Umrechnungen.GammaNachDB(trace.GammaPoints[pointIndex + 1]) < nullInDb) return true; ;

            return false;
        }

        /// <summary>
        /// Returns the factor applied to the mean difference. In CL mode, 20 or more peaks give 8,
        /// 10–19 give 3 and fewer give 1. In other modes, 10 or more give 8 and fewer give 3.
        /// </summary>
        private static int KurvenSteilheitKorrektur(Trace trace, int anzahlAmplituden)
        {
            // wir gehen bei CL von multiReak aus somit ist der kurven abnamel immer gering

            if (trace.MeasurementMode.Mode == MeasurementModes.CL)
            {
                if (anzahlAmplituden >= 20)
                    return 8;
                if (anzahlAmplituden >= 10)
                    return 3;


                return 1;
            }

            if (anzahlAmplituden >= 10)
                return 8;

            return 3;
        }

        /// <summary>
        /// Scans pointIndex − 10 to pointIndex + 9 and skips indices whose successor lies outside
        /// the trace. The end is the first non-jump point after the start. Minimum and maximum are
        /// the extreme dB values over the whole window, regardless of start and end.
        /// </summary>
        private static Fehler FehlerBoxErstellen(int pointIndex, Trace trace, int anzahlAmplituden, double einstreuungCutOffHöhe, double kurvenDurchschnittDifferenz)
        {
            double minLowValue = double.MaxValue;
            double maxHighValue = double.MinValue;

            int maxHighIndex = 0;
            int einstreuungStartIndex = 0;
            int einstreuungEndeIndex = 0;


            //ich hole mir mit einen Puffer von +- 10 indexes die Maximale und minimale Höhe 
            for (int puffer = pointIndex - 10; puffer < pointIndex + 10; puffer++)
            {

                if (puffer < 0 || puffer + 1 > trace.GammaPoints.Count - 1)
                {
                    continue;
                }


                double differenzZweiPunkte = ZweiPunktDifferenzErmitteln(trace, puffer, anzahlAmplituden);
                if (differenzZweiPunkte > kurvenDurchschnittDifferenz && differenzZweiPunkte > einstreuungCutOffHöhe)
                {
                    // Index 0 doubles as "not set", so a jump starting at the very first point is
                    // never recorded as a start. A jump that ended before the hit is dropped, so
                    // the box starts again at the next jump.
                    if (einstreuungStartIndex == 0 || (einstreuungEndeIndex != 0 && einstreuungEndeIndex <= pointIndex))
                    {
                        einstreuungStartIndex = puffer;
                        einstreuungEndeIndex = 0;
                    }
                }
                else
                {
                    // Example: a hit at 50 with jumps at 49 and 50 gives start 49 and end 51.
                    if (einstreuungStartIndex != 0 && einstreuungEndeIndex == 0)
                        einstreuungEndeIndex = puffer;
                }


                double aktuellerWert = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[puffer], trace);

                if (aktuellerWert < minLowValue)
                {
                    minLowValue = aktuellerWert;
                }

                if (aktuellerWert > maxHighValue)
                {
                    maxHighValue = aktuellerWert;
                    maxHighIndex = puffer;
                }
            }

            // When no closing point lies in the window, the end becomes pointIndex + 10, one past
            // the window.
            if (einstreuungEndeIndex == 0)
                einstreuungEndeIndex = pointIndex + 10;


            Fehler rückgabewert = new Fehler();
            rückgabewert.StartIndex = einstreuungStartIndex;
            rückgabewert.MaxIndex = maxHighIndex;
            rückgabewert.EndeIndex = einstreuungEndeIndex;
            rückgabewert.MaxWertYinDB = maxHighValue;
            rückgabewert.MinWertYinDB = minLowValue;

            return rückgabewert;
        }

        /// <summary>
        /// Computes the step from pointIndex to pointIndex + 1 in dB. With fewer peaks than 15 (50
        /// for CL), the absolute difference counts rises and falls alike. Otherwise the signed |x1|
        /// − |x2| counts only shrinking magnitudes: x1 −10 and x2 −3 give 7, but the reverse gives
        /// −7.
        /// </summary>
        private static double ZweiPunktDifferenzErmitteln(Trace trace, int pointIndex, int anzahlAmplituden)
        {
            double punkteHöheX1 = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[pointIndex], trace);
            double punkteHöheX2 = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[pointIndex + 1], trace);

            int ausschlagswertKurvenSteilheit = 15;
            if (trace.MeasurementMode.Mode == MeasurementModes.CL)
                ausschlagswertKurvenSteilheit = 50;

            if (anzahlAmplituden < ausschlagswertKurvenSteilheit)
            {
                return Math.Abs(Math.Abs(punkteHöheX1) - Math.Abs(punkteHöheX2));
            }

            return Math.Abs(punkteHöheX1) - Math.Abs(punkteHöheX2);
        }

        /// <summary>
        /// Counts strict local maxima of a reduced copy of the curve. The raw gamma values are
        /// smoothed twice and every fourth sample is kept before conversion to dB. The first and
        /// last sample cannot be peaks, and flat tops with equal neighbours are not counted.
        /// </summary>
        private static int AnzahlAmplituden(Trace trace)
        {
            // anzahl der points die hinzugerechnet werden
            int messPunktAbstand = 1;

            int anzahlHochpunkte = 0;

            // Kurve wird um den Faktor 4 (bsp 501 Messpunkte zu 126 Messpunkte) verkleinert das beschleunigt die Arbeit
            List<double> zwischen = KurveGlätten(trace.GammaPoints);
            zwischen = KurveGlätten(zwischen);


            List<double> kurvenScaliert = new List<double>();

            int UmrechnungsFaktor = 4;

            for (int pointIndex = 0; pointIndex < zwischen.Count; pointIndex += UmrechnungsFaktor)
            {
                kurvenScaliert.Add(zwischen[pointIndex]);
            }

            //für jeden Punkt in der Kurve wird berechnet ob es ein Hochpunkt ist
            for (int pointIndex = 0; pointIndex < kurvenScaliert.Count;)
            {
                if (pointIndex - messPunktAbstand < 0 || pointIndex + messPunktAbstand > kurvenScaliert.Count - 1)
                {
                    pointIndex += messPunktAbstand;
                    continue;
                }

                double punktAbstandLinks = Umrechnungen.GammaNachDBalleMessmodi(kurvenScaliert[pointIndex - messPunktAbstand], trace);
                double punktAbstandMitte = Umrechnungen.GammaNachDBalleMessmodi(kurvenScaliert[pointIndex], trace);
                double punktAbstandRechts = Umrechnungen.GammaNachDBalleMessmodi(kurvenScaliert[pointIndex + messPunktAbstand], trace);

                if (punktAbstandLinks < punktAbstandMitte && punktAbstandRechts < punktAbstandMitte)
                    anzahlHochpunkte += 1;


                pointIndex += messPunktAbstand;
            }

            if (anzahlHochpunkte == 0)
                return 0;

            return anzahlHochpunkte;
        }

        /// <summary>
        /// Exponential smoothing seeded with the first value, so output[0] equals input[0]; for
        /// example, inputs 0, 10, 10 give 0, 1, 1.9. An empty list makes original[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static List<double> KurveGlätten(List<double> original)
        {
            List<double> glatt = new List<double>();
            double p = original[0];
            foreach (double f in original)
            {
                p = p * 0.9 + f * 0.1;
                glatt.Add(p);
            }
            return glatt;
        }

        /// <summary>
        /// Adds StartIndex through EndeIndex − 1 of every box; the set keeps indices shared by
        /// several boxes only once.
        /// </summary>
        private static void EinstreuListeFürLimitSammeln(List<Fehler> fehlerListe, HashSet<int> einstreuungen)
        {
            foreach (Fehler fehler in fehlerListe)
            {
                for (int einstreuung = fehler.StartIndex; einstreuung < fehler.EndeIndex; einstreuung++)
                {
                    if (!einstreuungen.Contains(einstreuung))
                        einstreuungen.Add(einstreuung);
                }
            }
        }

        /// <summary>
        /// Berechnet den Mittelwert der Differenzen zwischen zwei benachbarten Messpunkten
        /// </summary>
        private static double KurvenDifferenzDurchschnittErmitteln(Trace trace)
        {
            double zeitlichAnzahlDerDifferenzen = 0;
            for (int pointIndex = 0; pointIndex < trace.GammaPoints.Count; pointIndex++)
            {
                // Only indices 2 through Count − 3 contribute, while the divisor is the full
                // Count. For 501 points that is 497 differences divided by 501.
                if(pointIndex > 1 && pointIndex+1 < trace.GammaPoints.Count-1)
                {
                    double punkteHöheX1 = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[pointIndex], trace);
                    double punkteHöheX2 = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[pointIndex + 1], trace);

                    double differenzZweiPunkte = Math.Abs(Math.Abs(punkteHöheX1) - Math.Abs(punkteHöheX2));
                    zeitlichAnzahlDerDifferenzen += Math.Abs(differenzZweiPunkte);
                }             
            }

            return zeitlichAnzahlDerDifferenzen / trace.GammaPoints.Count;
        }

        /// <summary>
        /// One entry covers all boxes; its drawer receives the merged list and an empty line list.
        /// </summary>
        private static void FehlerLogging(Trace trace, CheckerKonfigurator.Kundendaten kundendaten, List<Fehler> fehlerListe, ILogger logger)
        {
            if (fehlerListe.Count > 0 && Ausführen(trace, kundendaten))
            {
                StringBuilder fehlerBezeichnung = new StringBuilder();

                TraceDrawer osciDrawer2 = new TraceDrawer(new TraceDrawerRechteck(trace, fehlerListe, new LinieTextFeldInTrace(new List<Linie>(), trace)));         
                logger.Append(new LogItem(trace.Name,MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate($" HF Einstreuung / Sprung."), LogType.Erroneous, osciDrawer2));
            }
        }

        /// <summary>
        /// Returns false only for RTL traces when the customer hides HF interference alarms.
        /// Detection and the returned indices are not affected.
        /// </summary>
        private static bool Ausführen(Trace trace, CheckerKonfigurator.Kundendaten kundendaten)
        {
            bool ausführen = true;

            if (kundendaten.RTLdaten.RtlHfEinstreuungsAlarmAusblenden)
            {
                switch (trace.MeasurementMode.Mode)
                {
                    case MeasurementModes.RTL:
                        ausführen = false;
                        break;
                }
            }
            return ausführen;
        }



    }
}
