/*
 * Splits the gamma values, converted with GammaNachCL, into five equal intervals to find a slope
 * that makes the curve unusable. From the third interval on, an interval is marked when it meets
 * the band test against the previous mean and its end magnitudes differ by more than 1. If nothing
 * is marked and the first interval's mean is below the last's, a span from the first interval's
 * lowest value to the end is marked instead. Marked spans are logged as an error unless
 * ClMessungMitHFKomponenten is set.
 */
using System;
using System.Collections.Generic;
using Calvitro;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class KurveAufSchräglageTesten
    {
        public static void Testen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            List<Fehler> detekteteFehler = new List<Fehler>();
            List<double> mittelwertImCl = new List<double>();
            int vollständigesIntervallKleinerKurve = 5;

            // Integer division drops the remainder, so with 503 points the intervals cover samples
            // 0 to 499 and the last three are never read.
            int spanne = trace.GammaPoints.Count / vollständigesIntervallKleinerKurve;
            int erhöhungAnstand = 1;
            int startIndex = 0;
            int endeIndex = spanne;
            double gesammtWert = 0;
            double mittelwert = 0;

            int positionNiedrigsterWert = 0;
            int positionHöchsterWert = 0;
            bool erlaubteKurve = false;
            int positionTracepoint =0;

            for (int i = 0; i < vollständigesIntervallKleinerKurve; i++)
            {
                double kleinsterWert = Double.MaxValue;
                double höchsterWert = double.MinValue;
                double mittelwertAktuell;

                for (int index = startIndex; index < endeIndex; index++)
                {
                    if (index > trace.GammaPoints.Count - 1)
                        break;
                    // positionTracepoint counts visited samples from 1, so the positions stored
                    // are index + 1.
                    positionTracepoint++;
                    double test = Umrechnungen.GammaNachCL(trace.GammaPoints[index]);
                    gesammtWert += test;

                    //berechnung  des minimalen wertes für das aktuelle interval
                    if (test < kleinsterWert)
                    {
                        kleinsterWert = test;
                        // The lowest position is kept only for the first interval. The highest is
                        // updated in every interval and ends up belonging to the last one.
                        if (i == 0) positionNiedrigsterWert = positionTracepoint;
                    }

                    //berechnung des maximalen wertes für das aktuelle intervall
                    if (test > höchsterWert)
                    {
                        höchsterWert = test;
                        positionHöchsterWert = positionTracepoint;
                    }
                }

                mittelwertAktuell = gesammtWert / spanne;

                mittelwertImCl.Add(mittelwertAktuell);
                // From the third interval on, mittelwert holds the previous interval's mean, set
                // after each pass.
                if (i > 1)
                {
                    //testen ob innerhalb des intervals ein wert die anforderung nicht erfüllt
                    if (kleinsterWert < mittelwert + erhöhungAnstand || höchsterWert > mittelwert - erhöhungAnstand)
                    {
                        // When the five intervals cover every sample, the last end index equals
                        // Count and is pulled back to the last valid sample. Example: 500 points
                        // gives 499.
                        if (endeIndex > trace.GammaPoints.Count - 1) endeIndex = trace.GammaPoints.Count - 1;
                        Fehler faMaxTemp = new Fehler { StartIndex = startIndex, EndeIndex = endeIndex, MaxIndex = endeIndex, MinIndex = startIndex };
                        // Both entries cover the same span with min and max indices swapped.
                        Fehler faMinTemp = new Fehler { StartIndex = startIndex, EndeIndex = endeIndex, MaxIndex = startIndex, MinIndex = endeIndex };

                        double abstandStartPunktNullSchnitt = Math.Abs(Umrechnungen.GammaNachCL(trace.GammaPoints[startIndex]));
                        double abstandEndPunktNullSchnitt = Math.Abs(Umrechnungen.GammaNachCL(trace.GammaPoints[endeIndex]));


                        // Example: start −12 and end −15 give magnitudes 12 and 15, a difference
                        // of 3 > 1, so the interval is recorded.
                        if (Math.Abs(abstandStartPunktNullSchnitt - abstandEndPunktNullSchnitt) > erhöhungAnstand)
                        {
                            detekteteFehler.Add(faMinTemp);
                            detekteteFehler.Add(faMaxTemp);
                            // Once any interval is recorded, the fallback comparison below is
                            // skipped.
                            erlaubteKurve = true;
                        }
                    }
                }
                startIndex += spanne;
                endeIndex += spanne;
                mittelwert = gesammtWert / spanne;
                gesammtWert = 0;
            }

            if (!erlaubteKurve)
            {
                // The first and last interval means are compared to detect an overall rise.
                if (mittelwertImCl[0] < mittelwertImCl[mittelwertImCl.Count - 1])
                {
                    Fehler faMaxTempZwei = new Fehler { StartIndex = positionNiedrigsterWert, EndeIndex = trace.GammaPoints.Count - 1, MaxIndex = positionHöchsterWert, MinIndex = positionNiedrigsterWert };
                    detekteteFehler.Add(faMaxTempZwei);
                }
            }            

            if (detekteteFehler.Count > 0 && !kundenDaten.CLdaten.ClMessungMitHFKomponenten)
            {
                Object user = new TraceDrawer(new TraceDrawerRechteck(  trace,detekteteFehler, null));
                logger.Append(new LogItem(trace.Name,  MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Kurve nicht aussagekräftig."), LogType.Error, user));
            }

        }
    }
}
