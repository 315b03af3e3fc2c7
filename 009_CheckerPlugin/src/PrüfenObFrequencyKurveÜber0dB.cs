/*
 * Finds runs of points whose CL value is above 0 and records each run's start, end and highest
 * point. If any runs exist, it logs one error with rectangles around them and returns a flat 0 dB
 * limit over the whole trace.
 */
using System.Collections.Generic;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
    internal static class PrüfenObFrequencyKurveÜber0dB
    {
        // Bereiche, in denen die Kurve über 0 dB liegt, werden als Fehler gemeldet
        public static List<Limit> Testen(Trace trace, CheckerKonfigurator.Kundendaten kundenDaten, ILogger logger)
        {
            List<Limit> listeSperrbarer = new List<Limit>();
            List<Fehler> fehlerListe = new List<Fehler>();

            double maxWert = double.MinValue;
            bool anfang = false;
            int maxIndex = 0;


            Fehler fehler = new Fehler();

            // über die angezeigten Werte in der Messung laufen
            int index = 0;
            foreach (var wert in trace.GammaPoints)
            {
                // maxWert is compared before the start test and reset only when a run closes.
                // Every point in a run is above 0 and the points before a run are not, so maxIndex
                // always falls inside the current run.
                double werteInCl = Umrechnungen.GammaNachCL(wert);

                //den Übersteuerungswert Merken
                if (werteInCl > maxWert)
                {
                    maxWert = werteInCl;
                    maxIndex = index;
                }

                //Set den Anfang des Eregnisses
                if (werteInCl > 0 && !anfang)
                {
                    anfang = true;
                    fehler = new Fehler();

                    fehler.StartIndex = index;
                    fehler.EreignisStartPosition = index;
                    fehler.MinIndex = index;
                }

                //Setzt das ende des Ereignisses
                if (anfang && werteInCl <= 0)
                {
                    // EndeIndex is the first point back at or below 0, one past the run.
                    fehler.EndeIndex = index;
                    fehler.EreignisPositionEnde = index;

                    fehler.MaxIndex = maxIndex;
                    fehler.EreignisPosition = maxIndex;

                    maxWert = double.MinValue;
                    fehlerListe.Add(fehler);
                    anfang = false;
                }

                index++; 
            }


            //Schließt ein Ereignis, das bis zum letzten Punkt andauert
            if (anfang)
            {
                // A run still open at the end closes on the last index, which then counts as part
                // of the run.
                fehler.EndeIndex = index - 1;
                fehler.EreignisPositionEnde = index - 1;

                fehler.MaxIndex = maxIndex;
                fehler.EreignisPosition = maxIndex;

                fehlerListe.Add(fehler);
                anfang = false;
            }

            if (fehlerListe.Count > 0)
            {
                Limit limit = new Limit(GlobalTranslatorService.Translate("Limit 0 dB "), trace);
                double FirstUtcNs = trace.Start;
                double LastUtcNs = trace.End;
                // Start and End both being 0 is treated as having no axis range, and the frequency
                // range is used instead.
                if (FirstUtcNs + LastUtcNs == 0)
                {
                    FirstUtcNs = trace.StartFrequency;
                    LastUtcNs = trace.StopFrequency;
                }
                
                limit.NiemalsRot = false;
                limit.StartOhneCheck = FirstUtcNs;
                limit.EndOhneCheck = LastUtcNs;
                limit.StartHeight = 0;
                limit.EndHeight = 0;
                listeSperrbarer.Add(limit);
                
                // The drawer gets the run boxes and null for lines.
                TraceDrawer osciDrawer2 = new TraceDrawer(new TraceDrawerRechteck(trace, fehlerListe, null));
                logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate($"Kurve im positiven Bereich."), LogType.Erroneous, osciDrawer2));
            }

            return listeSperrbarer;

        }
    }
}
