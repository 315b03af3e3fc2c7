/*
 * Adds one multi-limit line over the trace's full width, shortened at each end by the configured
 * spacing. This happens only when the full-width option is set, the spacing is not negative, and
 * no range carries an AVV result. For example, a 700 to 2700 MHz trace with spacing 10 gets a
 * limit from 710 to 2690 at maxLimitInDB.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using System.Collections.Generic;

    internal static class MultiSegmentLimitLinieErzeugen
    {
        public static void Erzeugen(Kundendaten kundenDaten, Trace trace, double maxLimitInDB, List<MultiRTLFrequenzbereich> multiRTLFrequenzbereich)
        {
            // Placeholder. It is replaced below and is only added to the trace inside the branch.
            Limit limit = new Limit(string.Empty, trace);

            if (kundenDaten.RTLdaten.RtlMultiLimitLinieÜberKompletteBreite)
            {
                // Wenn Multi Limit über die ganze Breite gesetzt und ein Abstand vorhanden ist und AVf nicht vorhanden ist.
                if (kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten >= 0 && !AvvInBereichVorhanden.AVVvorhanden(multiRTLFrequenzbereich))
                {
                    double startFrequenz = trace.StartFrequency;
                    double stopFrequenz = trace.StopFrequency;

                    // If both frequencies are zero, the trace's Start and End are used as the span
                    // instead.
                    if (startFrequenz + stopFrequenz == 0)
                    {
                        startFrequenz = trace.Start;
                        stopFrequenz = trace.End;
                    }

                    string start = " " + (startFrequenz + (double)kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten);
                    string stop = " " + (stopFrequenz - (double)kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten);
                    limit = new Limit(Calvitro.GlobalTranslatorService.Translate("Multi Limit", "", "de") + " " + start + "-" + stop + " MHz", trace);

                    limit.StartOhneCheck = startFrequenz + (double)kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten;
                    limit.EndOhneCheck = stopFrequenz - (double)kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten;
                    limit.StartHeight = maxLimitInDB;
                    limit.EndHeight = maxLimitInDB;
                    trace.Limits.Add(limit);
                }
            }
        }
    }
}
