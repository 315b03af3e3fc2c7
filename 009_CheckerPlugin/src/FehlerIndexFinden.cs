/*
 * Recomputes the maximum and minimum index of a Fehler box from the trace's dB values over
 * StartIndex up to EndeIndex − 1.
 */
using Calvitro.Gamma;
using NeuronalesNetzwerk;


namespace Checker_Plugin
{
    internal static class FehlerIndexFinden
    {
        public static void FehlerMaxIndexFinden(Fehler fehler, Trace trace)
        {
            double maxHighValue = double.MinValue;
            int maxHighIndex = 0;

            // The strict comparison keeps the first of equal maxima. An empty range, where
            // EndeIndex ≤ StartIndex, sets MaxIndex to 0.
            for (int index = fehler.StartIndex; index < fehler.EndeIndex; index++)
            {
                double aktuellerWert = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[index], trace);
                if (aktuellerWert > maxHighValue)
                {
                    maxHighValue = aktuellerWert;
                    maxHighIndex = index;
                }
            }
            fehler.MaxIndex = maxHighIndex;
        }

        public static void FehlerMinIndexFinden(Fehler fehler, Trace trace)
        {
            double minlowValue = double.MaxValue;
            int minlowIndex = 0;

            // Uses the same range and tie rule as the maximum search; an empty range sets MinIndex
            // to 0.
            for (int index = fehler.StartIndex; index < fehler.EndeIndex; index++)
            {
                double aktuellerWert = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[index], trace);
                if (aktuellerWert < minlowValue)
                {
                    minlowValue = aktuellerWert;
                    minlowIndex = index;
                }
            }
            fehler.MinIndex = minlowIndex;
        }
    }
}
