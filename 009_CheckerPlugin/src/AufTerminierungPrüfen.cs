/*
 * Checks whether the trace matches the customer's terminated-measurement setting. It compares that
 * setting with the DtfKiEnum value returned by KompletteDistanceMessungenBewerten and logs an info
 * entry with a strike-through drawing when they disagree.
 */
using System;
using CheckerKonfigurator;
using Calvitro.Logging;
using Calvitro;
using NeuronalesNetzwerk;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class AufTerminierungPrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger, KI kiAvvAntKurzschluss)
        {
            // With DtfPrüfung off, the method returns before the evaluation call, so nothing is
            // evaluated or logged.
            if (!kundenDaten.DTFdaten.DtfPrüfung) return;
            DtfKiEnum detectedFehler = kiAvvAntKurzschluss.KompletteDistanceMessungenBewerten(trace, kundenDaten);
            // The drawing is built before branching and attached to whichever entry is logged.
            Object user = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));

            // If terminated measurements are required, Später or Früher raise the entry. Otherwise
            // Abschloss, DetectNothing or Kabeldefekt do. Any other value logs nothing in either
            // branch.
            if (kundenDaten.DTFdaten.DtfMessungenTerminiert)
            {
                if(detectedFehler == DtfKiEnum.Später || detectedFehler == DtfKiEnum.Früher)
                {
                    logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Nur Terminierte Messungen zulässig"), LogType.Info, user));
                }
            }
            else
            {
                if (detectedFehler == DtfKiEnum.Abschloss || detectedFehler == DtfKiEnum.DetectNothing || detectedFehler == DtfKiEnum.Kabeldefekt)
                {
                    logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Nur Messungen des Gesamtsystems zulässig"), LogType.Info, user));
                }
            }
        }
    }
}
