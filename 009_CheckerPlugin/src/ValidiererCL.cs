using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    /// <summary>
    /// Runs the capacitive ground-bounce checks for one customer project over every trace; RTL
    /// traces are handled by the RTL validator instead.
    /// </summary>
    class ValidiererCL: IValidierer
    {
        public void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundenDaten)
        {

            // Erstmal prüfen ob Kunden Daten werte eingestellt sind. Sonst prüfung nicht stattfinden lassen

            if (!kundenDaten.CheckerDaten.CheckerClTesten)
            {
                // A project with CL checking switched off produces no log entries at all, not even
                // for matching traces.
                return;
            }
                

            foreach (var trace in traces)
            {
                // Prüfung nicht stattfinden lassen, wenn es eine Vorlage zur prüfung ist
                if (trace.IsVorlage)
                    continue;

                // Prüfung nur stattfinden wenn kapazitive Ladung Geämngemod ist 

                if (trace.MeasurementMode.Mode != MeasurementModes.CapacitivGroundBounce)
                {
                    // Only CapacitivGroundBounce traces are checked here, so templates and other
                    // modes are skipped silently.
                    continue;
                }

                // Start Mess-Prüfung 


                // Prüfung auf Einstreuung

                EinstreuungOrten.Orten(trace, kundenDaten, logger);


                //Prüfung : Kalibrierung-Kabel-Fehler-Prüfung

                IstCalOffTest.Prüfen(trace, kundenDaten, logger);

                // Prüfung der Messpunkte 
                AnzahlMessPunkteOK.Prüfen(trace, kundenDaten, logger);

                // Prüfung Messobjektstart- und Stopfrequenz falsch
                // Prüfung überspringen wenn start Stop aus multirtl bereich berechnet werden
                if (!kundenDaten.RTLdaten.RtlMultiBereiche)
                    IstStartStopfrequenzFehlerhaft.Prüfen(trace, kundenDaten, logger);


                // Markers and limits are only rewritten when the project asks for it; the checks
                // after this block run either way.
                if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen)
                {
                    // Top und Bottom in Meta-Daten schreiben
                    TopBottomSetzen.Do(trace, kundenDaten);


                    // Vorhandene Marker und Limits entfernen
                    trace.Markers.Clear();
                    // Clearing here means any user-set markers and limits on the trace are lost
                    // before the mode-specific ones are written.
                    trace.Limits.Clear();
                    
                    // Modusspezifischer Prüfungen und Marker und Limitsetzungen 

                    DämpfungsDurchschnittsMarkerSetztenUndHöheKontrollieren.SetzenUndKontrollieren(trace, kundenDaten, logger);  


                    // Remarks are written last so they can reflect the markers and limits set just
                    // above.
                    BemerkungenSetzen.Do(trace, kundenDaten);
                }

                TopBottomÜberprüfen.Prüfen(trace, kundenDaten, logger);

                PrüfenObFrequencyKurveÜber0dB.Testen(trace,kundenDaten,logger);

                KurveAufSchräglageTesten.Testen(trace,kundenDaten,logger);

                // Prüfung beendet 
            }
        }
    }
}
