/*
 * Logs an info entry with a rectangle over the trace when DtfAuflösung.Berechnen exceeds
 * DtfMaxDmaxLänge, asking for the F1–F2 spacing to be checked.
 */
using System;
using CheckerKonfigurator;
using Calvitro.Logging;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class DmaxPrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // The comparison is strict, so a resolution exactly at the limit passes.
            if (DtfAuflösung.Berechnen(trace, kundenDaten) > kundenDaten.DTFdaten.DtfMaxDmaxLänge)
            {
                Object user = new TraceDrawer(new TraceDrawerRechteck(trace));
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Schlechte Auflösung, Abstand F1 F2 überprüfen."), LogType.Info, user));
            }
        }
    }
}
