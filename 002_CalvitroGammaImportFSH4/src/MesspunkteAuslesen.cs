/*
 * Reads the measured values from field 1 of anzahlMesspunkte rows starting at startIndex and
 * appends one point per row to trace.GammaPoints. Depending on mode and unit, each value is kept
 * as it is, converted from dB, or converted from VSWR through dB into a gamma value by
 * Umrechnungen. The lowest and highest raw values set the analyzer's reference level and the
 * transmission scale. DTF traces without start and end take them from the first column of the
 * first and last data rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calvitro.Gamma.ImportFSH4
{
    static class MesspunkteAuslesen
    {
        /// <summary>
        /// ließ alle GammaPunkte aus den einzelnen Zeilen aus und fügt sie zur Gammpunkte der Messung hinzu
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="anzahlMesspunkte"></param>
        /// <param name="startIndex"></param>
        /// <param name="maßeinheit"></param>
        /// <param name="plotZeilen"></param>
        public static void Auslesen(Trace trace, int anzahlMesspunkte, int startIndex, string maßeinheit, System.Collections.Generic.List<string> plotZeilen, CultureInfo cultureDe, TraceAnlyzer traceAnalyzer)
        {

            // A count of zero takes every row from startIndex to the end of the file; for example,
            // 520 rows and a start of 19 give 501.
            if (anzahlMesspunkte == 0)
                anzahlMesspunkte = plotZeilen.Count - startIndex;
            bool normieren = false;
            // If the transmission values add up to more than zero, each one is negated: 3, 5 and
            // -1 sum to 7 and become -3, -5 and 1.
            if (trace.MeasurementMode.Mode == MeasurementModes.Transmission)
            {
                double sum = 0;
                for (int i = startIndex; i < startIndex + anzahlMesspunkte; i++)
                {
                    var Wert = StringZerlegen.Zerlegen(plotZeilen[i], 1);
                    var Castwert = double.Parse(Wert, cultureDe);
                    sum = sum + Castwert;
                }
                if (sum > 0)
                    normieren = true;
            }
            Double s11start, s11ende;

            s11start = Double.MaxValue;
            s11ende = Double.MinValue;


            // True for Dtf, Dtfm, Rl, Rlm, Rtl, Transmission and Analyzer, which covers every mode
            // MessModus assigns.
            if (!(trace.MeasurementMode.Mode != MeasurementModes.Dtf && trace.MeasurementMode.Mode != MeasurementModes.Rl && trace.MeasurementMode.Mode != MeasurementModes.Rlm && trace.MeasurementMode.Mode != MeasurementModes.Transmission && trace.MeasurementMode.Mode != MeasurementModes.Analyzer && trace.MeasurementMode.Mode != MeasurementModes.Rtl) || trace.MeasurementMode.Mode == MeasurementModes.Dtfm)
            {
                for (int i = startIndex; i < (startIndex + anzahlMesspunkte); i++)
                {
                    var Wert = StringZerlegen.Zerlegen(plotZeilen[i], 1);
                    double Ergebnis = double.Parse(Wert, cultureDe);
                    if (normieren)
                        Ergebnis = 0 - Ergebnis;
                    // Minimum and maximum are taken after negation but before doubling and
                    // conversion.
                    if (Ergebnis < s11start)
                        s11start = Ergebnis;
                    if (Ergebnis > s11ende)
                        s11ende = Ergebnis;
                    if (trace.MeasurementMode != null)
                        if (trace.MeasurementMode.Mode == MeasurementModes.Rlm)
                            Ergebnis = Ergebnis * 2;

                    double Ausgabe = 0;
                    // Only exactly "dB" takes the direct path. Any other unit is treated as VSWR
                    // and goes through dB first.
                    if (maßeinheit == "dB")
                    {
                        Ausgabe = Umrechnungen.DBnachGamma(Ergebnis);
                    }
                    else
                    {
                        var dbWert = Umrechnungen.VSWRnachdB(Ergebnis);
                        Ausgabe = Umrechnungen.DBnachGamma(dbWert);
                    }

                    if (trace.MeasurementMode.Mode == MeasurementModes.Transmission || trace.MeasurementMode.Mode == MeasurementModes.Analyzer)
                        Ausgabe = Ergebnis;

                    trace.GammaPoints.Add(Ausgabe);
                    // The analyzer list gets raw dBm values, not the converted ones; in spectrum mode
                    // trace is the analyzer itself and has its point already.
                    if (maßeinheit == "dBm")
                        Ausgabe = Ergebnis;
                    if (traceAnalyzer != null && traceAnalyzer != trace)
                        traceAnalyzer.GammaPoints.Add(Ausgabe);

                }
            }
            //Normieren die Analyzer des Refenzlvels
            s11start = Math.Round(s11start / 10, 0) * 10 - 10;
            // Example: extremes of -83 and -21 give bounds of -90 and -10. Math.Round rounds
            // halves to the even neighbour, so -8.5 becomes -8.
            s11ende = Math.Round(s11ende / 10, 0) * 10 + 10;
            if (maßeinheit != "VSWR")
            {
                if (trace.MeasurementMode.Mode == MeasurementModes.Analyzer)
                {
                    // The analyzer scale only changes when its reference level lies below the
                    // upper bound; with bounds -90 and -10, ScalePerDiv becomes -8.
                    // AnalyserTopBottom in the importer runs afterwards and sets both again.
                    if (traceAnalyzer.RefLevel < s11ende)
                    {
                        traceAnalyzer.ScalePerDiv = 0 - (s11ende - s11start) / 10;
                        traceAnalyzer.RefLevel = s11ende;
                    }
                }
                //Normieren der Transmissionsmesswerte
                if (trace.MeasurementMode.Mode == MeasurementModes.Transmission && trace.MeasurementMode.Mode != MeasurementModes.Analyzer)
                {
                    // Top and bottom are only widened, never narrowed, and then rounded to tens.
                    if (trace.ScaleTop < s11ende)
                        trace.ScaleTop = s11ende;
                    if (trace.ScaleBottom > s11start)
                        trace.ScaleBottom = s11start;
                    trace.ScaleTop = Math.Round(trace.ScaleTop / 10, 0) * 10;
                    trace.ScaleBottom = Math.Round(trace.ScaleBottom / 10, 0) * 10;
                }
            }

            //Ließt Anfang und Ende der Graphen aus

            if (trace.MeasurementMode.Mode == MeasurementModes.Dtf || trace.MeasurementMode.Mode == MeasurementModes.Dtfm)
                if (trace.Start + trace.End == 0)
                {
                    // Used only when Start and End add up to zero, as when no distance rows set
                    // them.
                    trace.Start = double.Parse(StringZerlegen.Zerlegen(plotZeilen[startIndex], 0), cultureDe);
                    trace.End = double.Parse(StringZerlegen.Zerlegen(plotZeilen[startIndex + anzahlMesspunkte - 1], 0), cultureDe);
                }
        }

    }
}
