/*
 * Decides the measurement mode from the first row that settles it. That is a "Bridge Mode" row
 * with S21, S12 or S11, or a "Meas Mode" or "Format" row with a known value. The method returns as
 * soon as one matches, and unknown values let the scan go on. The unit from the "Range" row picks
 * between the dB and non-dB variants for DTF and Reflection. A "Spectrum" value swaps the caller's
 * trace for a new analyzer trace through the ref parameters, which is why the importer calls this
 * before reading any other row.
 */
using System.Collections.Generic;

namespace Calvitro.Gamma.ImportFSH4
{
    static class MessModus
    {
        /// <summary>
        /// Ließt den Messmodus aus Zeile Meas_Mode; der Wert im Format String
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="plotZeilen"></param>
        public static void Auslesen(ref Trace trace, List<string> plotZeilen, string maßeinheit, ref TraceAnlyzer traceAnalyzer, Datensatz datensatz)
        {
            foreach (string s in plotZeilen)
            {
                string key = StringZerlegen.Zerlegen(s, 0);
                if (key == "Bridge Mode")
                {
                    // Bridge Mode values other than these three fall through, and the scan moves
                    // to the next row.
                    switch (StringZerlegen.Zerlegen(s, 1))
                    {
                        case "S21":
                            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Transmission);
                            return;
                        case "S12":
                            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Transmission);
                            return;
                        case "S11":
                            {
                                S11Modus(trace, plotZeilen);
                                return;
                            }
                    }
                }
                if (key == "Meas Mode" || key == "Format")
                {
                    switch (StringZerlegen.Zerlegen(s, 1))
                    {
                        case "DTF":
                            DtfModus(trace, maßeinheit);
                            return;
                        case "Reflection":
                            RtlModus(trace, maßeinheit);
                            return;
                        case "Return Loss":
                            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rl);
                            return;
                        case "Cable Loss":
                            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rlm);
                            return;
                        case "Transmission":
                            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Transmission);
                            return;
                        case "Spectrum":
                            SpektrumModus(ref trace, ref traceAnalyzer, datensatz);
                            return;
                    }
                }
            }
            // Transmission zeigt den MesssModus an, wenn kein bestimmter Messmodus ausgeführt wurde. in df Folge von RS_SET
            if (trace.MeasurementMode == null)
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Transmission);
        }


        /// <summary>
        /// Looks only at field 1 of the ninth row (index 8), whatever its key. The file must have
        /// at least nine rows and that row must contain a ';', or the lookup throws.
        /// </summary>
        private static void S11Modus(Trace trace, List<string> plotZeilen)
        {
            if (StringZerlegen.Zerlegen(plotZeilen[8], 1) == "Cable Loss")
            {
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rlm);
            }
            else
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rl);
        }

        /// <summary>
        /// Exactly "dB" selects Dtf, and every other unit, including an empty one, selects Dtfm.
        /// Both use rectangular windowing.
        /// </summary>
        private static void DtfModus(Trace trace, string maßeinheit)
        {
            if (maßeinheit == "dB")
            {
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Dtf);
            }
            else
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Dtfm);
            trace.DTFWindowingMode = DTFWindowingModes.Rectangular;

        }

        /// <summary>
        /// Uses the same unit test as DtfModus: "dB" gives Rl, anything else gives Rtl.
        /// </summary>
        private static void RtlModus(Trace trace, string maßeinheit)
        {
            if (maßeinheit == "dB")
            {
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rl);
            }
            else
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Rtl);
        }
        private static void SpektrumModus(ref Trace trace, ref TraceAnlyzer traceAnalyzer, Datensatz datensatz)
        {
            // Replaces the caller's trace, passed by ref; both variables then refer to the same
            // analyzer object.
            trace = traceAnalyzer = new TraceAnlyzer(datensatz);
            // Mode and Cal are set on the new object, which the importer later adds to the data
            // set.
            trace.MeasurementMode = new MeasurementMode(MeasurementModes.Analyzer);
            trace.Cal = true;
        }
    }
}
