/*
 * Reads the marker block that starts at markerStartIndex and places one marker per row on the
 * trace, or on the analyzer when one exists. In frequency modes each value is scaled from Hz to
 * MHz and mapped to a point index through Umrechnungen.WertNachPoint. That mapping uses
 * GammaPoints.Count and the trace's Start and End, so points, Start and End must be read first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calvitro.Gamma.ImportFSH4
{
    static class MarkerErstellen
    {

        public static void Auslesen (Trace trace, int markerStartIndex, List<string> plotZeilen, TraceAnlyzer traceAnalyzer , CultureInfo cultureDe)
        {
            var markerName= 0;
                // Zero means no "Marker" row was found and no markers are made. The loop starts on
                // that row itself, so it is read as a marker too.
                if (markerStartIndex != 0)
                {
                    for (int i = markerStartIndex; i < plotZeilen.Count; i++)
                    {
                        // Reaching the header of the point data ends the block.
                        if (StringZerlegen.Zerlegen(plotZeilen[i], 0) == "Distance [m]")
                            return;
                        if (StringZerlegen.Zerlegen(plotZeilen[i], 0) == "Frequency [Hz]")
                            return;
                        // Rows whose key contains "Value" or "DeltaMarker" are skipped without
                        // using up a number, so the names stay M1, M2, M3 in order.
                        if (StringZerlegen.Zerlegen(plotZeilen[i], 0).Contains("Value"))
                            continue;
                        if (StringZerlegen.Zerlegen(plotZeilen[i], 0).Contains("DeltaMarker"))
                            continue;

                        markerName++;
                        Double markerpunkt;
                        markerpunkt = double.Parse(StringZerlegen.Zerlegen(plotZeilen[i], 1), cultureDe);
                        if (!(trace.MeasurementMode.Mode != MeasurementModes.Rl && trace.MeasurementMode.Mode != MeasurementModes.Rtl && trace.MeasurementMode.Mode != MeasurementModes.Rlm && trace.MeasurementMode.Mode != MeasurementModes.Transmission) || trace.MeasurementMode.Mode == MeasurementModes.Analyzer)
                        {
                            // Example: 1500000000 becomes 1500.
                            markerpunkt = markerpunkt / 1000000;
                        }
                        //findet den x Punkt am Graphen
                        var resultpunkt = Umrechnungen.WertNachPoint(trace.GammaPoints.Count, trace.Start, trace.End, markerpunkt);
                        // fügt den Marker hin zu
                        if (traceAnalyzer == null)
                        {
                            var marker = new Marker("M" + markerName, trace);
                            marker.PositionUnChecked = resultpunkt;
                            trace.Markers.Add(marker);
                        }
                        else
                        {
                            var marker = new Marker("M" + markerName, traceAnalyzer);
                            marker.PositionUnChecked = resultpunkt;
                            traceAnalyzer.Markers.Add(marker);
                        }
                    }
                }
            }


    }
}
