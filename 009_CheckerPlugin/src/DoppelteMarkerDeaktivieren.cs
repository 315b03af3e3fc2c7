/*
 * Cleans up a trace's marker list in two passes. The first pass deletes markers named in either
 * the German or the English maximum-cable form. The second switches off every enabled marker that
 * shares a position with another enabled marker.
 */
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using System.Collections.Generic;

namespace Checker_Plugin
{
    internal static class DoppelteMarkerDeaktivieren
    {
        public static void Do(Trace trace)
        {
            // Walking backwards keeps RemoveAt from shifting the indexes that are still to be
            // visited.
            for (int i = trace.Markers.Count - 1; i >= 0; i--) 
            {
                if (trace.Markers[i].Name == "( MAX Kabel )")
                {
                    trace.Markers.RemoveAt(i);
                }
                else if(trace.Markers[i].Name == "(MAX cable)") trace.Markers.RemoveAt(i);
            }
            HashSet<int> maps = new HashSet<int>();
            // This pass also walks from the end, so the highest-indexed enabled marker at a
            // position stays on. For positions 5, 7, 5 the marker at index 0 is switched off.
            // Markers that are already off neither claim a position nor change.
            for (int i = trace.Markers.Count - 1; i >= 0; i--)
            {
                if (!trace.Markers[i].IsOn){ }
                else if (!maps.Contains(trace.Markers[i].Position))
                {
                    maps.Add(trace.Markers[i].Position);
                }
                else
                {
                    trace.Markers[i].IsOn = false;
                }
            }
            
        }
    }
}
