/*
 * For one trace, collects every configured RTL frequency range that lies within the trace's span
 * widened by the customer's tolerance. Each match has its limits converted to gamma-point indices
 * and is appended to the caller's list.
 */
using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class MultiRtlBereichErmitteln
    {
        public static void Ermitteln(Kundendaten kundenDaten, Trace trace, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche)
        {
            double toleranz = kundenDaten.RTLdaten.RtlMultiMessbereichToleranz;            

            foreach (var item in kundenDaten.RTLdaten.RtlFrequenzen)
            {
                // Example with tolerance 5 and a trace from 700 to 960: a range of 703–960 or
                // 695–965 is accepted. Limits that fall just outside the trace are clamped to
                // point 0 at the start and to the last gamma point at the end.
                if (((trace.Start - toleranz) <= item.F1) && ((trace.End + toleranz) >= item.F2))
                {
                    MultiRTLFrequenzbereich multiRtlFrequenzBereich = new MultiRTLFrequenzbereich(item.F1, item.F2, item.Bereich);
                    multiRtlFrequenzBereich.GammaEndePoint = Calvitro.Gamma.Umrechnungen.WertNachPoint(trace, item.F2);
                    multiRtlFrequenzBereich.GammaStartPoint = Calvitro.Gamma.Umrechnungen.WertNachPoint(trace, item.F1);
                    if (item.F1 < trace.Start) multiRtlFrequenzBereich.GammaStartPoint = 0;
                    if (trace.End <= item.F2) multiRtlFrequenzBereich.GammaEndePoint = trace.GammaPoints.Count - 1;
                    
                    if(multiRtlFrequenzBereich.GammaEndePoint != 0 || multiRtlFrequenzBereich.GammaStartPoint != 999) multiRtlFrequenzBereiche.Add(multiRtlFrequenzBereich);                    
                }
            }            
        }
    }
}
