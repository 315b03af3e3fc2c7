/*
 * Looks for loose connectors in the list returned by DTFloserStecker, provided DtfPeakÜberprüfung
 * is on. Entries beyond messungEnde are dropped first. At most one "DTF Stecker lose ?" error is
 * logged if any remaining entry is LooseConnection. Separately, a first gamma sample above
 * DtfLimitÜbergangDTF dB logs an error about a loose measurement cable.
 */
using System;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using Calvitro;
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class SteckerLose
    {
        public static void LosenSteckerOrten(Trace trace, Kundendaten kundenDaten, ILogger logger, KI kiDTF, double messungEnde)
        {
            if (!kundenDaten.DTFdaten.DtfPeakÜberprüfung) return;

            double letzerteventMeter = 0;

            System.Collections.Generic.List<Fehler> detekteteFehler = kiDTF.DTFloserStecker(trace, kundenDaten);

            bool pauschalError = false;

            //events jenseits des ende entfernen
            for (int i = detekteteFehler.Count - 1; i >= 0; i--)
            {
                if (detekteteFehler[i].EreignisPosition > messungEnde)
                    detekteteFehler.RemoveAt(i);
            }

            letzerteventMeter = 0;
            // The furthest EreignisPositionEnde is converted to metres, and any Später or Früher
            // entry sets pauschalError.
            for (int i = detekteteFehler.Count - 1; i >= 0; i--)
            {
                double ereignisPositionMeter = Umrechnungen.PointNachWertUmrechner(trace, (int)detekteteFehler[i].EreignisPositionEnde);

                if (ereignisPositionMeter > letzerteventMeter)
                    letzerteventMeter = ereignisPositionMeter;

                if(detekteteFehler[i].EventTyp == DtfKiEnum.Später || detekteteFehler[i].EventTyp == DtfKiEnum.Früher)
                pauschalError = true;
                
            }

            // A furthest event exactly at the trace end is reset to 0, which rules out the early
            // return below.
            if (letzerteventMeter == trace.End)
                letzerteventMeter = 0;


            // This return skips both the loose-connector and the first-transition check.
            if (pauschalError && letzerteventMeter > messungEnde)
                return;

            bool bDTFstecker = false;
            foreach (Fehler f in detekteteFehler)
            {
                // The flag limits output to one entry, and its rectangle covers all remaining
                // entries, not only the loose ones.
                if (!bDTFstecker && f.EventTyp == DtfKiEnum.LooseConnection)
                {
                    Object user = new TraceDrawer(new TraceDrawerRechteck(trace, detekteteFehler));
                    logger.Append(new LogItem(trace.Name, GlobalTranslatorService.Translate("DTF Stecker lose ?"), LogType.Error, user));
                    bDTFstecker = true;
                };
            }
            // Reading sample 0 requires the trace to have at least one gamma point.
            double wierklichergStartPunkt = Umrechnungen.GammaNachDB(trace.GammaPoints[0]);
            if (wierklichergStartPunkt > kundenDaten.DTFdaten.DtfLimitÜbergangDTF)
            {
                Object user = new TraceDrawer(new LinieTextFeldInTrace(Pfeile.Messübergang_Pfeil_RL(trace, wierklichergStartPunkt), trace));
                logger.Append(new LogItem(trace.Name, GlobalTranslatorService.Translate("Erster Übergang zu schlecht , Messskabel lose ?"), LogType.Error, user));
            }
        }
    }
}
