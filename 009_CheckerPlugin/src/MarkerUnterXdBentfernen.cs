/*
 * Removes markers whose Wert is at or below DtfMarkerAusblendenUnterXdB. A marker with
 * PositionErrechnet under 0.1 is kept whatever its value.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class MarkerUnterXdBentfernen
    {
        public static void Do(Trace trace, Kundendaten kundenDaten)
        {
            double maxWert = kundenDaten.DTFdaten.DtfMarkerAusblendenUnterXdB;


            // Walking backwards keeps RemoveAt from shifting indices that are still to be visited.
            for (int counter = trace.Markers.Count - 1; counter >= 0; counter--)
            {
                if (trace.Markers[counter].PositionErrechnet < 0.1)
                {
                    continue;
                }
                if (trace.Markers[counter].Wert <= maxWert)
                    trace.Markers.RemoveAt(counter);
            }
        }
    }
}
