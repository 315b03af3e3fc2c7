/*
 * Logs an info entry for an open end or short circuit when KompletteDistanceMessungenBewerten
 * returns ShortCircuit. It draws double arrows at the KurzschlussMitte value read from the same
 * instance.
 */
using CheckerKonfigurator;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using Calvitro;
using System;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class PrüfenAufOffenesEndeDtf
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger, KI kiAvvAntKurzschluss)
        {
            DtfKiEnum detectedFehler = kiAvvAntKurzschluss.KompletteDistanceMessungenBewerten(trace, kundenDaten);
            if(detectedFehler == DtfKiEnum.ShortCircuit)
            {                
                Object user = new TraceDrawer(new LinieTextFeldInTrace(Pfeile.Doppelpfeile_DTF_KurzschlussL(trace, kiAvvAntKurzschluss.KurzschlussMitte), trace));
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Offenes Ende oder Kurzschluss entdeckt."), LogType.Info, user));             
            }
        }
    }
}
