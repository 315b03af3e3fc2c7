/*
 * When the customer's RTL settings enable range markers, places a marker pair named M1 and M2 at
 * the start and end of every active limit on the trace. Limit bounds are given in the trace's
 * value scale and are turned into point positions by Umrechnungen.WertNachPoint. The new markers
 * are collected first and appended in one AddRange after all limits have been looked at.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;
using System.Collections.Generic;

namespace Checker_Plugin
{
    /// <summary>
    /// Setzt die Markierung in den Trace eines RTL-Traces entsprechend den Limits
    /// </summary>
    internal static class BereichsMarker
    {
        public static void Setzen(Kundendaten kundenDaten, Trace trace)
        {
            List<Marker> neueMarkers = new List<Marker>();
            if (kundenDaten.RTLdaten.RtlBereichsmarker)
            {
                foreach (var limit in trace.Limits)
                {
                    if (!limit.IsOn) { continue; }
                    double start = limit.Start;
                    double stop = limit.End;
                    double startRtlTrace = trace.StartFrequency;
                    double stopRtlTrace = trace.StopFrequency;
                        // A start and stop frequency that sum to zero is read as an unstarted
                        // measurement, so the trace's own Start and End become the span instead.
                        if(startRtlTrace + stopRtlTrace == 0) //dies ist der Fall, wenn die Messung nicht gestartet wurde 
                        {
                        startRtlTrace = trace.Start;
                        stopRtlTrace = trace.End;
                    }
                        //hier: LimitRangingFrequenceFehler ausschließen
                        if (start < startRtlTrace){ continue; }
                        if (stop > stopRtlTrace) { continue; }

                        //start und stop flexibel aneinanderpassen:
                        if (start < startRtlTrace) start = startRtlTrace;                        
                        if (stop > stopRtlTrace) stop = trace.StopFrequency;
                    
                    neueMarkers.Add(new Marker("M1", trace, Umrechnungen.WertNachPoint(trace, start)));
                    neueMarkers.Add(new Marker("M2", trace, Umrechnungen.WertNachPoint(trace, stop)));
                }

            }
            if (neueMarkers.Count > 0) trace.Markers.AddRange(neueMarkers);
        }
    }
}
