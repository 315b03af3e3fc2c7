using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
    /// <summary>
    /// Runs the RTL checks and sets RTL limits, using the supplied model for the AVV-ANT
    /// short-circuit case.
    /// </summary>
    class ValidiererRTL : IValidierer
    {

        private KI m_kiAvvAntKurzschluss;

        public ValidiererRTL(KI KI_AVVANT)
        {
            m_kiAvvAntKurzschluss = KI_AVVANT;
        }
        public void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundenDaten)
        {
            // Erstmal prüfen ob Kunden Daten werte eingestellt sind. Sonst prüfung nicht stattfinden lassen

            if (!kundenDaten.CheckerDaten.CheckerRTLTesten)
            {
                return;
            }
            
            foreach (var trace in traces)
            {
                // Prüfung nicht stattfinden lassen, wenn es eine Vorlage zur prüfung ist
                if (trace.IsVorlage)
                    continue;

                // Prüfung nur stattfinden wenn RTL Geämngemod ist 

                if (trace.MeasurementMode.Mode != MeasurementModes.Rtl)
                {
                    continue;
                }

                // RTL Umwandeln falls min Start max Stop gegeben ist 

                RtlClUmwandlung.Umwandeln(kundenDaten, trace);

                

                // Wenn trace nach der Umwandlung im CL-Modus ist, von Prüfung ausklammern

                if (trace.MeasurementMode.Mode == MeasurementModes.CapacitivGroundBounce)
                    continue;

                // Liste von multi rtl bereichen erstellen
                var multiRTLFrequenzBereichList = new List<MultiRTLFrequenzbereich>();

                // KI  initialieren default Normal
                RtlKIEnum.RTLKiEnum m_RTLKIArt = RtlKIEnum.RTLKiEnum.Normal;

                // Feststellen ob es ein AVV-ANT kurzschluss der ist 
                bool AVV_ANT_Kurzschluss_ist = false;


                // Start Mess-Prüfung 
                
                MultiRtlBereichErmitteln.Ermitteln(kundenDaten, trace,multiRTLFrequenzBereichList);
                

                // Kalibrierungs-Kabel-Test
                IstCalOffTest.Prüfen(trace, kundenDaten, logger);

                // Prüfung der Messpunkte 
                AnzahlMessPunkteOK.Prüfen(trace, kundenDaten, logger);

                // KI bewertung der Messungen 


                if (KiBewertungDerMessung.Bewerten(kundenDaten, logger, trace, multiRTLFrequenzBereichList, out m_RTLKIArt, m_kiAvvAntKurzschluss))
                    continue;


                // Die Einstreuungsort Prüfung
                var multiplikator = EinstreuungOrten.Orten(trace, kundenDaten, logger);



                // Prüfung Messobjektstart- und Stopfrequenz falsch
                // Prüfung überspringen wenn start Stop aus multirtl bereich berechnet werden
                if(!kundenDaten.RTLdaten.RtlMultiBereiche)
                    IstStartStopfrequenzFehlerhaft.Prüfen(trace, kundenDaten, logger);



                if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen)
                {
                    // Top und Bottom in Meta-Daten schreiben
                    TopBottomSetzen.Do(trace, kundenDaten);

                    // Vorhandene Limithöhe
                    double vorhandeneLimitHöher = VorhandenesLimitErmitteln.Do(trace, kundenDaten);

                    


                    // Vorhandene Marker und Limits entfernen
                    trace.Markers.Clear();                  
                    trace.Limits.Clear();                  
                    
                    
                    
                    // Doppelten marker deaktivieren

                    DoppelteMarkerDeaktivieren.Do(trace);
                    
                    // Limitüberschreitung-MultiSegment-Limit 

                    MultiSegmentLimitLinieErzeugen.Erzeugen(kundenDaten, 	trace, vorhandeneLimitHöher, multiRTLFrequenzBereichList);



                    // Both the single and the multi limit setter are called; which one acts
                    // depends on their own inputs.
                    SingleLimitDurchKISetzen.Setzen(kundenDaten, AVV_ANT_Kurzschluss_ist, m_RTLKIArt, trace, vorhandeneLimitHöher, multiRTLFrequenzBereichList);


                    MultiLimitDurchKISetzen.Setzen(kundenDaten, AVV_ANT_Kurzschluss_ist, m_RTLKIArt, trace, vorhandeneLimitHöher, multiRTLFrequenzBereichList,logger);



                    // Bereichsmarker setzen 
                    
                    BereichsMarker.Setzen(kundenDaten, trace);

                    // Marker nach Reihenfolge benennen 
                    MarkerDerReiheNachBenennen.Do(trace);

                    // Marker im Limit 
                    MarkerImLimitAufMax.Setzen(trace, multiplikator, kundenDaten);

                    // RTL Limit Line Loeschen

                    if (kundenDaten.RTLdaten.RtlLimitNachBewertenEntfernen)
                        trace.Limits.Clear();

                    BemerkungenSetzen.Do(trace, kundenDaten);
                }

                // Rtl Limit-Linie-Testung 

                RtlLimitLinienPositionTesten.Testen(kundenDaten, trace, m_RTLKIArt, logger);



                // Prüfung die madatory sind unten aufgeführt

                // Prüfung Top und Bottom falsch
                TopBottomÜberprüfen.Prüfen(trace, kundenDaten, logger);

                // Prüfung Limit-Überschreitung
                LimitÜberschreitungPrüfen.LimitRtlPrüfen(trace, logger,multiplikator,kundenDaten);

                // The checks from here on run whether or not markers and limits were rewritten.
                PrüfenObFrequencyKurveÜber0dB.Testen(trace, kundenDaten, logger);



                // Prüfung beendet 
            }
        }
    }
}
