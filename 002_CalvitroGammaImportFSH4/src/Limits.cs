/*
 * Turns each row whose key contains both "Limit Line" and "Threshold" into a flat limit named "L"
 * at that row's value, spanning the trace's Start to End. The limit goes to the analyzer when one
 * exists and to the trace otherwise. Start and End must already be final, so this runs after the
 * frequency and point reading.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Calvitro.Gamma.ImportFSH4
{
    static class Limits
    {
        public static void Auslesen(Trace trace, List<string> plotZeilen, TraceAnlyzer traceAnalyzer, CultureInfo cultureDe)
        {

            for (int i = 0; i < plotZeilen.Count; i++)
            {
                var nameZeile = StringZerlegen.Zerlegen(plotZeilen[i], 0);
                // Several matching rows give several limits, all named "L".
                if (nameZeile.Contains("Limit Line"))
                    if (nameZeile.Contains("Threshold"))
                    {
                        var limitHeight = StringZerlegen.Zerlegen(plotZeilen[i], 1);
                        // The value is read under the passed culture, so for the German culture a
                        // comma marks the decimals.
                        var hoehe = double.Parse(limitHeight, cultureDe);
                        if (traceAnalyzer != null)
                        {
                            var limit = new Limit("L", traceAnalyzer);
                            limit.StartHeight = hoehe;
                            limit.EndHeight = hoehe;
                            limit.Start = trace.Start;
                            limit.End = trace.End;
                            traceAnalyzer.Limits.Add(limit);
                        }
                        else
                        {
                            var limit = new Limit("L", trace);
                            limit.StartHeight = hoehe;
                            limit.EndHeight = hoehe;
                            limit.Start = trace.Start;
                            limit.End = trace.End;
                            trace.Limits.Add(limit);
                        }
                    }
            }
        }

    }
}
