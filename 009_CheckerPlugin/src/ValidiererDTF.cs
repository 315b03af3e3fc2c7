/*
 * Runs the distance-to-fault checks on each non-template DTF trace when DTF checking is enabled,
 * and reports findings through the given logger. The checks run in a fixed order. Settings checks
 * come first, then limits and markers are regenerated if configured. Last come the checks that
 * evaluate the curve with the KI and with the length taken from the markers.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using System.Collections.Generic;

namespace Checker_Plugin
{
    class ValidiererDTF : IValidierer
    {

        /// <summary>
        /// The constructor replaces this with its argument, and the curve checks below all share
        /// that one instance.
        /// </summary>
        KI m_kiAvvAntKurzschluss = new KI();

        public ValidiererDTF(KI kiAvvAntKurzschluss)
        {
            m_kiAvvAntKurzschluss = kiAvvAntKurzschluss;
        }

		public void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundenDaten)
		{
			if (kundenDaten.CheckerDaten.CheckerDtfTesten == false)
				return;

			foreach (Trace trace in traces)
			{
				if (trace.IsVorlage)
					continue;

				if (trace.MeasurementMode.Mode != MeasurementModes.TrustMonitorTraceDTF)
				{
					continue;
				}

				PrüfenObDtfMarkerVorhanden.Prüfen(trace, kundenDaten, logger);							// MaxMarker
				MarkerÜberSteckerlimit.Prüfen(trace, kundenDaten, logger);								// Steckerlimit
				IstCalOffTest.Prüfen(trace, kundenDaten, logger);										// CalOffTest
				IstStartStopfrequenzFehlerhaft.Prüfen(trace, kundenDaten, logger);						// Start/Stop Frequenz fehlerhaft
				RTLfrequenzenVerwendet.Prüfen(trace, kundenDaten, logger);								// RTLFrequenzen verwendet?
				WindowingPrüfen.Prüfen(trace, kundenDaten, logger);										// Windowing passt?
				AnzahlMessPunkteOK.Prüfen(trace, kundenDaten, logger);									// Anzahl der Messpunkte ok
				VerkürzungsFaktorPrüfen.PrüfenDTF(trace, kundenDaten, logger);							// Verkürzungsfaktor ermittelt?
				KabelDämpfungPrüfen.PrüfenDTF(trace, kundenDaten, logger);								// KabelDämpfung passt?
				DmaxPrüfen.Prüfen(trace, kundenDaten, logger);											// Auflösung passt?
				D1LängePrüfen.Prüfen(trace, kundenDaten, logger);										// D1 Min/Max passt?
				// The marker steps run in this order, so renaming and placing markers at the
				// maximum work on whatever markers remain after the duplicate, unused and
				// small-marker steps.
				if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen == true)
				{
					DTFLimitsErzeugen.Do(trace, kundenDaten);
                    BemerkungenSetzen.Do(trace, kundenDaten);
                    DoppelteMarkerDeaktivieren.Do(trace);
					UnbenutzteMarkerEntfernen.Do(trace);
					MarkerUnterXdBentfernen.Do(trace, kundenDaten);
					MarkerDerReiheNachBenennen.Do(trace);
					DTFmarkerAufMax.Do(trace, kundenDaten);
					KabelMaxMarkerHinzufügen.Do(trace, kundenDaten);
					TopBottomSetzen.Do(trace, kundenDaten);
				}
                TopBottomÜberprüfen.Prüfen(trace, kundenDaten, logger);
                DtfLimitÜberprüfen.Prüfen(trace, kundenDaten, logger);
				// These checks run after the marker block, so they see whatever markers and limits
				// it left; DTFEndlänge.LängeAusMarker is evaluated separately for each of the last
				// two calls.
				PrüfenAufOffenesEndeDtf.Prüfen(trace, kundenDaten, logger, m_kiAvvAntKurzschluss);      // hier wird die KI für die anderen beiden verwendet
				AufTerminierungPrüfen.Prüfen(trace, kundenDaten, logger, m_kiAvvAntKurzschluss);
				DtfD2LängePrüfen.Längentest(trace, kundenDaten, logger, m_kiAvvAntKurzschluss);
				SteckerLose.LosenSteckerOrten(trace, kundenDaten, logger, m_kiAvvAntKurzschluss, DTFEndlänge.LängeAusMarker(trace));
				LimitÜberschreitungPrüfen.LimitDtfPrüfen(trace, logger, kundenDaten, DTFEndlänge.LängeAusMarker(trace));     // Limitüberschreitungsanalyse
			}
		}
	}
}
