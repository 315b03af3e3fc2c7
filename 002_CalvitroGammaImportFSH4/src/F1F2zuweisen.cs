/*
 * Turns the raw Hz texts for span and center into start and stop frequencies in MHz, rounded to
 * two decimals. When an analyzer trace exists, it copies them onto that trace as well.
 */
using System;
using System.Globalization;

namespace Calvitro.Gamma.ImportFSH4
{
    static class F1F2zuweisen
    {
        /// <summary>
        /// Ließt die Frequenzen der Messungen aus.
        /// </summary>
        public static void Auslesen(Trace trace, TraceAnlyzer traceAnalyzer, string span, string center, CultureInfo cultureDe)
        {

            // Example: center "1000000000" and span "200000000" give 1000 and 200, so start is 900
            // and stop is 1100. An empty text makes double.Parse throw.
            var f1 = double.Parse(center, cultureDe) / 1000000;
            var span2 = double.Parse(span, cultureDe) / 1000000;
            trace.StartFrequency = Math.Round(f1 - (span2 / 2), 2);
            trace.StopFrequency = Math.Round(f1 + (span2 / 2), 2);
            // True for Rl, Rtl, Rlm, Transmission and Analyzer. In other modes, such as Dtf and
            // Dtfm, Start and End keep the values from the distance rows.
            if (!(trace.MeasurementMode.Mode != MeasurementModes.Rl && trace.MeasurementMode.Mode != MeasurementModes.Rtl && trace.MeasurementMode.Mode != MeasurementModes.Rlm && trace.MeasurementMode.Mode != MeasurementModes.Transmission) || trace.MeasurementMode.Mode == MeasurementModes.Analyzer)
            {
                trace.Start = trace.StartFrequency;
                trace.End = trace.StopFrequency;
            }

            if (traceAnalyzer != null)
            {
                traceAnalyzer.StartFrequency = trace.StartFrequency;
                traceAnalyzer.StopFrequency = trace.StopFrequency;
                traceAnalyzer.Start = trace.Start;
                traceAnalyzer.End = trace.End;
            }

        }

    }
}
