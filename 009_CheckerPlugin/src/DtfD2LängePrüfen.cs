/*
 * Checks the distance between the furthest marker and the trace end against a window chosen by the
 * DtfKiEnum value. Abschloss or Kabeldefekt use percentages of the trace end, and Früher (ANT) or
 * Später (AVV) use fixed metre limits. When the end falls outside the window, an info entry saying
 * D2 is too long or too short is logged with an arrow drawing.
 */
using CheckerKonfigurator;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using Calvitro;
using System;
using System.Collections.Generic;
using System.Text;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class DtfD2LängePrüfen
    {
        public static void Längentest(Trace trace, Kundendaten m_Kundendaten, ILogger logger, KI kiAvvAntKurzschluss)
        {
            double y = 0;
            bool    abschlossVorhanden = true;
            List<Fehler> detekteteFehler = new List<Fehler>();
            DtfKiEnum fehlerKI = kiAvvAntKurzschluss.KompletteDistanceMessungenBewerten(trace, m_Kundendaten);

            // DetectNothing returns before any distance is computed.
            if (fehlerKI == DtfKiEnum.DetectNothing) return;

            double letztesEvent = 0;
            // Every marker counts here, switched on or not, and the largest sample index is kept.
            foreach (Marker m in trace.Markers)
            {
                if (m.Position > letztesEvent)
                    letztesEvent = m.Position;
            }

            // The sample index is converted to metres, because the limits and trace.End are
            // compared in metres.
            double letztesEventMeter = Umrechnungen.PointNachWertUmrechner(trace, (int)letztesEvent);

            // Half the vertical scale span is used as the arrow height.
            y = (trace.ScaleBottom - trace.ScaleTop) / 2;
            double minAbstandD2Limit = 0;
            double maxAbstandD2Limit = 0;

            //Messung mit Abschluss
            if (fehlerKI == DtfKiEnum.Abschloss || fehlerKI == DtfKiEnum.Kabeldefekt)
            {
                double minAbstandLetztesEventZurD2 = m_Kundendaten.DTFdaten.DtfD2minAbstandPeak;
                double maxAbstandLetztesEventZurD2 = m_Kundendaten.DTFdaten.DtfD2maxAbstandPeak;
                // Example: End 40 with min 5 and max 20 percent gives a window of 2 to 8 beyond
                // the last event.
                minAbstandD2Limit = ((trace.End / 100) * minAbstandLetztesEventZurD2);
                maxAbstandD2Limit = ((trace.End / 100) * maxAbstandLetztesEventZurD2);
            }
            //kein Abschloss ermittelt ANT Messung
            if (fehlerKI == DtfKiEnum.Früher)
            {
                minAbstandD2Limit = m_Kundendaten.DTFdaten.DtfD2minAbstandANT;
                maxAbstandD2Limit = m_Kundendaten.DTFdaten.DtfD2maxAbstandANT;

                // Example: min 3 with a threshold of 4 becomes 1.5, while a min of 5 stays 5.
                if(minAbstandD2Limit < m_Kundendaten.DTFdaten.DtfD2AbstandUnterXminHalbieren)
                    minAbstandD2Limit /= 2;
            }
            //kein Abschloss ermittelt AVV Messung
            if (fehlerKI == DtfKiEnum.Später)
            {
                minAbstandD2Limit = m_Kundendaten.DTFdaten.DtfD2minAbstandAVV;
                maxAbstandD2Limit = m_Kundendaten.DTFdaten.DtfD2maxAbstandAVV;

                if (minAbstandD2Limit < m_Kundendaten.DTFdaten.DtfD2AbstandUnterXminHalbieren)
                    minAbstandD2Limit /= 2;
            }

            string text = "";
            // The check runs only when the last event converts to a position above zero.
            if (letztesEventMeter > 0)
                if (letztesEventMeter + minAbstandD2Limit > trace.End || letztesEventMeter + maxAbstandD2Limit < trace.End)
                {               
                    StringBuilder str = new StringBuilder();

                    if (letztesEventMeter + maxAbstandD2Limit < trace.End)
                    {
                        text = GlobalTranslatorService.Translate("D2 Länge zu lang.");
                    }
                    // This test runs second, so if both conditions hold the text says too short.
                    if (letztesEventMeter + minAbstandD2Limit > trace.End)
                    {
                        text = GlobalTranslatorService.Translate("D2 Länge zu kurz.");
                    }

                    str.Append(GlobalTranslatorService.Translate("Mindestabstand letztes Event zur D2 ist") + " " + minAbstandD2Limit + GlobalTranslatorService.Translate("m , maximale Entfernung zur D2 ist") + " " + maxAbstandD2Limit + "m  \n ");
                    str.Append(GlobalTranslatorService.Translate("Die Werte sind aber nur ein grober Richtwert \n"));

                    if (detekteteFehler.Count > 0)
                        text = GlobalTranslatorService.Translate("D2 Länge zu kurz ( Peak direkt in der Nähe der D2 )");

                    Object user = new Object();
                    if (abschlossVorhanden)
                    {
                        // If the last event lies more than 10 % short of the end, a left-right
                        // arrow is drawn. Example: last event 30, End 40 gives 33 < 40. Otherwise
                        // a rectangle with a right-left arrow is used, for example for a last
                        // event at 38.
                        if (letztesEventMeter * 1.10 < trace.End)
                        {
                            user = new TraceDrawer(new LinieTextFeldInTrace(Pfeile.D2PfeilLinksRechts(trace, letztesEventMeter, y), trace));
                        }
                        else
                        {
                            user = new TraceDrawer(new TraceDrawerRechteck(trace, detekteteFehler, new LinieTextFeldInTrace(Pfeile.D2pfeilRL(trace, letztesEventMeter, y), trace)));
                        }
                    }
                    else
                    {
                        user = new TraceDrawer(new TraceDrawerRechteck(trace, detekteteFehler, new LinieTextFeldInTrace(Pfeile.D2pfeilRL(trace, letztesEventMeter, y), trace)));
                    }

                         logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + text, LogType.Info, user));
                }
        }
    }
}
