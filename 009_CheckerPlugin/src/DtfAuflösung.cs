/*
 * Computes the DTF resolution as 150 × (N − 1) × velocity factor ÷ frequency span, then divides
 * that by the sample count N.
 */
using Calvitro.Gamma;
using CheckerKonfigurator;

namespace Checker_Plugin
{
    static class DtfAuflösung
    {
        public static double Berechnen(Trace trace, Kundendaten kundenDaten)
        {
            double dtfAuflosung = 150 * (trace.GammaPoints.Count - 1) * trace.RelativePropagationVelocy / (trace.StopFrequency - trace.StartFrequency);
            return dtfAuflosung / trace.GammaPoints.Count;
        }
    }
}
