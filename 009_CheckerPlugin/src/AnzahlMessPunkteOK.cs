/*
 * Checks the number of measurement points in a trace against the configured maximum for each
 * matching device type. A mismatch is logged as a plain log entry. If no configured device type
 * matches the trace's device at all, an error entry is logged instead.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using Calvitro.Logging;

    internal static class AnzahlMessPunkteOK
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Stays true only if no configured device type is found in trace.Gerät, including when
            // GeräteTypen is empty.
            bool unbekanntesGerät = true;

            foreach (GeräteDaten geräteDaten in kundenDaten.GeräteListe.GeräteTypen)
            {
                // Every matching device type is checked, so a trace that matches two types with
                // different MaxPunkte can produce a mismatch entry for one of them.
                if (trace.Gerät.Contains(geräteDaten.GeräteTyp))
                {
                    if (trace.GammaPoints.Count != geräteDaten.MaxPunkte)
                    {
                        loggen(trace, kundenDaten, logger);
                        unbekanntesGerät = false;
                    }

                    // A match in either branch marks the device as known, so the closing error is
                    // suppressed.
                    if (trace.GammaPoints.Count == geräteDaten.MaxPunkte)
                    {
                        unbekanntesGerät = false;
                    }
                }
            }

            if (unbekanntesGerät)
            {
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + Calvitro.GlobalTranslatorService.Translate("Unbekanntes Messgerät", "", "de"), LogType.Error, trace));
            }
        }

        private static void loggen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + Calvitro.GlobalTranslatorService.Translate("Falsche Anzahl Messpunkte.", "", "de"), LogType.Log, trace));
        }
    }
}
