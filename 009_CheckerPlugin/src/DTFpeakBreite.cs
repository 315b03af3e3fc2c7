/*
 * Estimates how many gamma samples one peak spans. It divides the sample count by the number of
 * DTF resolution steps that fit into the trace end.
 */
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class DTFpeakBreite
    {
        public static int Peakbreite(Trace trace)
        {
            int peakBreite = 0;

            double maxMessungsBreite = 150 * (trace.GammaPoints.Count - 1) * trace.RelativePropagationVelocy,
            messfrequenzBereich = trace.StopFrequency - trace.StartFrequency,
            minaufloesung = maxMessungsBreite / messfrequenzBereich,
            erechneteAufloesung = minaufloesung / trace.GammaPoints.Count;

            double traceEnde = trace.End;
            double meter = traceEnde / erechneteAufloesung; 

            // Example: 500 points, resolution 0.1 and End 25 give 250 steps, so 500 / 250 = 2.
            // Fractions are truncated by the int cast.
            peakBreite =(int)( trace.GammaPoints.Count / meter);
            return peakBreite;
        }
    }
}
