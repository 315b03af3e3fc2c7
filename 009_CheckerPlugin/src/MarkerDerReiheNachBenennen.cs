/*
 * Renumbers the trace's markers by position. Every switched-on marker whose name contains a digit
 * is replaced by a new marker named M1, M2, … from left to right, with its point clamped into the
 * trace. Other markers are kept as they are, and all markers are written back in position order.
 */
using Calvitro.Gamma;

using System;
using System.Collections.Generic;

namespace Checker_Plugin
{
    internal static class MarkerDerReiheNachBenennen
    {
        public static void Do(Trace trace)
        {
            var sortedList = new List<Marker>(trace.Markers);
            sortedList.Sort(delegate (Marker x, Marker y) { return x.Position - y.Position; });

            int indexMarker = 1;

            for (int index = 0; index < sortedList.Count; index++)
            {
                if (sortedList[index].IsOn && ZahlInString.IstZahlInText(sortedList[index].Name))
                {
                    string newName = "M" + indexMarker;

                    int pointAlt = sortedList[index].Position;
                    if (pointAlt < 0)
                        pointAlt = 0;
                    if (pointAlt > trace.AnzahlPoints - 1)
                        pointAlt = trace.AnzahlPoints - 1;

                    // Example: markers "M3" at point 10 and "7" at point 4, both on, become M2 and
                    // M1.
                    sortedList[index] = new Marker(newName, trace);
                    sortedList[index].Position = pointAlt;

                    indexMarker++;
                }
            }
            trace.Markers.Clear();

            foreach (Marker m in sortedList)
            {
                trace.Markers.Add(m);
            }
        }
    }
}
