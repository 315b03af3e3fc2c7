/*
 * Returns the largest PositionErrechnet among switched-on markers and uses it as the trace's end
 * length.
 */
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class DTFEndlänge
    {
        public static double LängeAusMarker(Trace trace)
        {


            // Because the search starts at 0, an empty list, all markers off, or only negative
            // positions all yield 0.
            double position = 0;

            foreach (Marker marker in trace.Markers)
            {
                if (!marker.IsOn)
                {
                    continue;
                }
                if (marker.PositionErrechnet > position)
                    position = marker.PositionErrechnet;
            }
            return position;
        }
    }
}
