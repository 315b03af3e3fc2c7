/*
 * Replaces the trace's limits with two flat limits taken from the customer's DTF settings. The
 * connector limit sits at DtfLimitÜbergangDTF and the cable limit at DtfLimitKabelDTF. Both run
 * from the trace start to EndeBerechnen, which is the furthest enabled marker plus two DTF
 * resolution steps.
 */
using Calvitro;
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class DTFLimitsErzeugen
    {
        public static void Do(Trace trace, Kundendaten kundenDaten)
        {
            Limit l = new Limit(GlobalTranslatorService.Translate("Kabel Limit"), trace);
            l.NiemalsRot = kundenDaten.DTFdaten.DtfLimitKabelNiemalsRot;
            l.StartHeight = kundenDaten.DTFdaten.DtfLimitKabelDTF;
            l.EndHeight = kundenDaten.DTFdaten.DtfLimitKabelDTF;
            l.Start = trace.Start;
            // EndeBerechnen is evaluated separately for each limit, and both calls give the same
            // value.
            l.End = EndeBerechnen(trace, kundenDaten);
            l.IsOn = true;

            Limit x = new Limit(GlobalTranslatorService.Translate("Stecker Limit"), trace);
            x.NiemalsRot = kundenDaten.DTFdaten.DtfLimitSteckerNiemalsRot;
            x.StartHeight = kundenDaten.DTFdaten.DtfLimitÜbergangDTF;
            x.EndHeight = kundenDaten.DTFdaten.DtfLimitÜbergangDTF;
            x.Start = trace.Start;
            x.End = EndeBerechnen(trace, kundenDaten);
            x.IsOn = true;

            // Clearing first discards any existing limits, and the connector limit is added before
            // the cable limit.
            trace.Limits.Clear();
            trace.Limits.Add(x);
            trace.Limits.Add(l);
        }

        public static double EndeBerechnen(Trace trace, Kundendaten kundenDaten)
        {
            double dtfAuflösung = DtfAuflösung.Berechnen(trace, kundenDaten);
            // With no markers at all, the trace end is used. If markers exist but none is switched
            // on, the search yields 0 and the result is just two resolution steps.
            if (trace.Markers.Count == 0)
            {
                return trace.End;
            }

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

            // Example: resolution 0.05, furthest enabled marker at 12.3 gives an end of 12.3 + 0.1
            // = 12.4.
            position = position + (dtfAuflösung * 2);

            return position;
        }
    }
}
