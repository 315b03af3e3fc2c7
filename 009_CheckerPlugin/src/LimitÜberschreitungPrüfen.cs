using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using System.Collections.Generic;

namespace Checker_Plugin
{
    /// <summary>
    /// Prüft'ns ob der Trace über ein Limit ist
    /// </summary>
    public static class LimitÜberschreitungPrüfen
    {
        /// <summary>
        /// Prüft’ns ob der RTL Trace über ein Limit ist
        /// </summary>
        public static void LimitRtlPrüfen(Trace trace, ILogger logger, List<int> einsteuungsliste, Kundendaten kundendaten)
        {
            List<Fehler> alleFehler = new List<Fehler>();
            alleFehler = LimitPrüfen(alleFehler, trace);
            // When HF interference is to be ignored, any overrun whose peak index is in the
            // interference list is dropped.
            if (kundendaten.RTLdaten.RtlHfEinstreuungBeiLimitNichtBeachten)
            {
                // The loop runs backwards so RemoveAt keeps the remaining indices valid.
                for (int i = alleFehler.Count-1; i >= 0; i--)
                {
                    foreach (var einstreuung in einsteuungsliste)
                    {
                        if (einstreuung == alleFehler[i].MaxIndex)
                        {
                            alleFehler.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            if (alleFehler.Count > 0) RtlLogging(trace, logger, kundendaten, alleFehler);
        }
        private static void RtlLogging(Trace trace, ILogger logger, Kundendaten kundenDaten, List<Fehler> fehlerListe)
        {
            string message = MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate(" Limit Überschritten", "", "de");
            // All overruns go into one picture and one log entry.
            object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, fehlerListe, null));

            var customLogItem = new LogItem(trace.Name, message, LogType.Information, traceZeichnung);
            logger.Append(customLogItem);
        }



        /// <summary>
        /// Prüft’ns ob der DTF Trace über ein Limit ist
        /// </summary>
        public static void LimitDtfPrüfen(Trace trace, ILogger logger, Kundendaten kundenDaten, double ende)
        {
            List<Fehler> alleFehler = new List<Fehler>(); //Liste von Fehlern, wo die einzelnen Peaks erstellt und geprüft werden
            int endDtfLimit = 0;
            // The DTF evaluation range ends at the highest marker position. Events whose peak lies
            // beyond it are removed below.
            foreach (Marker marker in trace.Markers) //Endindex ausmachen: man darf die Dtf-Limitlinie nur bis zum Bereichsende verwenden
            {
                // A single switched-off marker stops the whole DTF limit check, so nothing is
                // logged and no limits are cleared.
                if (!marker.IsOn) return;//Falls man den Marker deaktiviert hat, soll keine Berechnung / Einstellung / Messung passieren
                if (marker.Position > endDtfLimit) endDtfLimit = marker.Position;
            }
            // The trace is split into events using the cable limit. The meaning of 0.5 is defined
            // by Zerlegen.
            List<Ereignisse> Dtf = DTFMessungZerlegen.Zerlegen(trace, kundenDaten.DTFdaten.DtfLimitKabelDTF, 0.5); //hier wird die DTF Messung in Ereignisse zerlegt
            for (int i = Dtf.Count - 1; i >= 0; i--) if (Dtf[i].MaxIndex > endDtfLimit) Dtf.RemoveAt(i);//falls ein Ereignis hinter dem letzten Marker liegt, soll es entfernt werden


            if (kundenDaten.DTFdaten.DtfMarkierteSteckerIgnorieren) // Markierte Steckerprüfroutine
            {

                foreach (Ereignisse ereignis in Dtf)
                {
                    foreach (Marker marker in trace.Markers)
                    {
                        // An event containing a marker other than the translated max-cable marker
                        // counts as a connector. This is judged against the translated name, while
                        // DoppelteMarkerDeaktivieren removes the German and English literals.
                        if (marker.Position >= ereignis.StartIndex && marker.Position <= ereignis.EndeIndex && marker.Name != GlobalTranslatorService.Translate("( MAX Kabel )", "", "de")) ereignis.IstStecker = true;
                    }
                }
                foreach (Ereignisse ereignis in Dtf)
                {
                    if (ereignis.IstStecker)
                    {
                        // Connectors are judged against the transition limit and cable sections
                        // against the cable limit.
                        if (ereignis.MaxWertInDB > kundenDaten.DTFdaten.DtfLimitÜbergangDTF) FehlerSetzen(trace, ereignis, alleFehler);
                    }
                    else
                    {
                        if (ereignis.MaxWertInDB > kundenDaten.DTFdaten.DtfLimitKabelDTF) FehlerSetzen(trace, ereignis, alleFehler);
                    }
                }
            }
            else //hier werden keine Stecker-Marker beachtet, jede Limitüberschreitung zählt als Fehler
            {

                // Without connector handling, plain limit-line overruns are used, and events and
                // the marker range play no part.
                alleFehler = LimitPrüfen(alleFehler, trace);
            }

            if (alleFehler.Count > 0) DtfLogging(kundenDaten, trace, alleFehler, logger);
            // Limits are cleared only after logging, so the picture still shows them.
            if (kundenDaten.DTFdaten.DtfLimitNachBewertenEntfernen) trace.Limits.Clear();
        }
        private static void DtfLogging(Kundendaten kundenDaten, Trace trace, List<Fehler> fehlerListe, ILogger logger)
        {
            string message = MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate(" Limit Überschritten", "", "de");
            object traceZeichnung = new TraceDrawer(new TraceDrawerRechteck(trace, fehlerListe, null));
            var customLogItem = new LogItem(trace.Name, message, LogType.Information, traceZeichnung);
            logger.Append(customLogItem);
        }
        private static void FehlerSetzen(Trace trace, Ereignisse ereignis, List<Fehler> fehlerListe)
        {
            Fehler fehler = new Fehler();
            // The marked window extends two peak widths on each side of the peak. For example, a
            // peak at 100 with width 5 gives 90 to 110, with the start floored at 0.
            int Peakbreite = DTFpeakBreite.Peakbreite(trace);
            int minIndex = ereignis.MaxIndex - (Peakbreite * 2);
            int maxIndex = ereignis.MaxIndex + (Peakbreite * 2);
            if (minIndex < 0) minIndex = 0;
            if (maxIndex > trace.GammaPoints.Count) maxIndex = trace.GammaPoints.Count;
            fehler.StartIndex = minIndex;
            fehler.EndeIndex = maxIndex;
            fehler.MaxIndex = ereignis.MaxIndex;
            fehlerListe.Add(fehler);
        }
        /// <summary>
        /// ermittelt die Startindexe und Endeindexe der Überschreitungen und setzt sie in eine Liste
        /// </summary>
        /// <param name="fehlerListe">
        ///  Liste, in die die Fehler eingetragen werden
        /// </param> 
        /// <param name="trace">
        ///  der zu prüfende Trace
        /// </param> 
        private static List<Fehler> LimitPrüfen(List<Fehler> fehlerListe, Trace trace)
        {
            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn) continue; //ist das Limit deaktiviert, soll es übersprungen werden
                Fehler fehler = new Fehler();
                bool fehlerTreten = false;
                int start = Umrechnungen.WertNachPoint(trace, limit.Start);
                int stop = Umrechnungen.WertNachPoint(trace, limit.End);
                // The stop index is excluded by the loop, and it is moved back by one when it lies
                // at or beyond the point count.
                if (!(stop < trace.GammaPoints.Count)) stop--;//wenn das Limit über den Trace überschreitet, den Trace um einen Punkt eingrenzen
                double height = limit.StartHeight;
                // Each contiguous run above the limit height becomes one Fehler. Only StartHeight
                // is used, so sloped limits are treated as flat.
                for (int aktuellerPointIndex = start; aktuellerPointIndex < stop; aktuellerPointIndex++)//für ganze Limitsbreite...
                {
                    double GammaPointInDb = Umrechnungen.GammaNachDBalleMessmodi(trace.GammaPoints[aktuellerPointIndex], trace);
                    if (GammaPointInDb > height && !fehlerTreten) //wenn der Wert in db den Grenzwert überschreitet...
                    {
                        fehler.StartIndex = aktuellerPointIndex;
                        fehlerTreten = true;
                    }
                    // A point exactly equal to the height neither starts nor ends an overrun.
                    if (GammaPointInDb < height & fehlerTreten) //Fehlerende
                    {
                        FehlerErstellen(fehler, aktuellerPointIndex, trace);

                        fehlerListe.Add(fehler);
                        fehler = new Fehler();
                        fehlerTreten = false;
                    }
                }
                // An overrun still open at the limit end is closed at stop.
                if (fehlerTreten) //wenn der Limit-Block zu Ende geht und vorher der Grenzwert überschritten wurde, dann diese Fehler man mit entsprechendem Index im Trace zu versetzen.
                {
                    FehlerErstellen(fehler, stop, trace);
                    fehlerListe.Add(fehler);
                }
            }
            return fehlerListe;
        }
        private static void FehlerErstellen(Fehler fehler, int aktuellerPointIndex, Trace trace)
        {

            fehler.EndeIndex = aktuellerPointIndex;
            // EndeIndex must be set before the max and min index search, which uses the full
            // range.
            FehlerIndexFinden.FehlerMaxIndexFinden(fehler, trace);
            FehlerIndexFinden.FehlerMinIndexFinden(fehler, trace);
        }
    }
}
