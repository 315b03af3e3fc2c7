/*
 * Logs an error asking for D1 to be checked, with a strike-through drawing, when the trace does
 * not start at zero.
 */
using System;
using CheckerKonfigurator;
using Calvitro.Logging;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class D1LängePrüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // Any positive Start triggers the entry, while zero or a negative start passes.
            if (trace.Start > 0)
            {
                Object user = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("D1 überprüfen."), LogType.Error, user));
            }
        }
    }
}
