/*
 * Works out the limit height an RTL check uses for a trace. A non-zero value set for all projects
 * wins. Otherwise the lowest start height among the trace's active limits is used, or the
 * automatic height from the customer settings if none is active.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class VorhandenesLimitErmitteln
    {
        public static double Do(Trace trace,Kundendaten kundenDaten)
        {
            double vorhandeneLimitHöher = double.MaxValue;



            // Stays true when no limit is switched on, including when the trace has no limits at
            // all.
            bool limitBalken_Vorhanden = true;
            foreach (var item in trace.Limits)
            {
                if (item.IsOn)
                {
                    limitBalken_Vorhanden = false;
                    break;
                }
            }

            // limit Balken oder limit Linie nicht gefunden
            if (trace.Limits.Count == 0 | limitBalken_Vorhanden)
                vorhandeneLimitHöher = kundenDaten.RTLdaten.RtlAutoLimithöhe; 

            if(kundenDaten.CheckerParameterDaten.NeuesRTLlimitFürAlle != 0)
            {
                vorhandeneLimitHöher = kundenDaten.CheckerParameterDaten.NeuesRTLlimitFürAlle ;
            }

            // Limithöhe aus trace holen falls limit balken oder linie vorhanden ist
            if (trace.Limits.Count > 0 && !limitBalken_Vorhanden && kundenDaten.CheckerParameterDaten.NeuesRTLlimitFürAlle == 0)
            {
                // Example: active limits at 20 and 15 plus an inactive one at 5 give 15, since
                // inactive limits are skipped.
                foreach (var limit in trace.Limits)
                {
                    if (limit.StartHeight < vorhandeneLimitHöher)
                        if (limit.IsOn)
                            vorhandeneLimitHöher = limit.StartHeight;
                }
            }
            return vorhandeneLimitHöher;
        }
    }
}
