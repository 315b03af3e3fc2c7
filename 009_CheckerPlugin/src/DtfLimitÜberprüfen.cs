/*
 * Checks the trace's DTF limits against the configured heights. Nothing is checked or logged when
 * DtfLimitNachBewertenEntfernen is set.
 */
using System;
using CheckerKonfigurator;
using Calvitro.Logging;
using Calvitro;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    static class DtfLimitÜberprüfen
    {
        public static void Prüfen(Trace trace, Kundendaten kundenDaten, ILogger logger)
        {
            // A trace without limits is reported only when LimitsUndMarkerSetzen is off.
            if(trace.Limits.Count == 0 && !kundenDaten.DTFdaten.DtfLimitNachBewertenEntfernen)
            {
                Object user = new TraceDrawer(new TraceDrawerRechteck(trace));


                if(!kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen)
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Kein DTF Limit vorhanden"), LogType.Info, user));
            }
            else if(!kundenDaten.DTFdaten.DtfLimitNachBewertenEntfernen)
            {
                foreach (Limit l in trace.Limits)
                {
                    // Each enabled limit whose start height matches neither configured height gets
                    // its own entry, so several mismatches log several times. End heights are not
                    // compared.
                    if (l.IsOn &&
                        (l.StartHeight != kundenDaten.DTFdaten.DtfLimitKabelDTF &&
                        l.StartHeight != kundenDaten.DTFdaten.DtfLimitÜbergangDTF))
                    {
                        Object user = new TraceDrawer(new TraceDrawerRechteck(trace));
                        logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate("Limit überprüfen"), LogType.Info, user));
                    }
                }
            }
        }
    }
}
