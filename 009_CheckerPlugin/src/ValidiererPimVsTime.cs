using System;
using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
	/// <summary>
	/// Checks PIM vs. time traces and, if configured, resets and rebuilds their limits and markers.
	/// </summary>
	class ValidiererPimVsTime : IValidierer
	{
		public void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundenDaten)
		{
			if (kundenDaten.CheckerDaten.CheckerPimTesten == false)
				return;

			foreach (Trace trace in traces)
			{				
				// Template traces are never checked.
				if (trace.IsVorlage)
					continue;

				if (trace.MeasurementMode.Mode == MeasurementModes.PIMIM32 || trace.MeasurementMode.Mode == MeasurementModes.PIMIM3)
				{
					IstPIMcalOnoff.Prüfen(trace, kundenDaten, logger);										// PIMCalOnOff
					IstStartStopfrequenzFehlerhaft.Prüfen(trace, kundenDaten, logger);								// Start/Stop Frequenz fehlerhaft
					AnzahlMessPunkteOK.Prüfen(trace, kundenDaten, logger);										// Anzahl der Messpunkte ok
					PimOutputPowerPrüfen.Prüfen(trace, kundenDaten, logger);								// PIM Output Power ok
					PimFrequencyMesszeitPrüfen.Prüfen(trace, kundenDaten, logger);								// Frequency und MessZeit ok? eine Range benötigt

					if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen == true)
					{
						// Limits and markers are cleared first so the setters below start from an
						// empty trace.
						trace.Limits.Clear();																// Limits löschen
						trace.Markers.Clear();																// Vorhandene (also neue) Marker löschen
						PimImXumwandlungDbm.Umwandeln(trace, kundenDaten);									// PIM dbm umwandeln
						PimIMxLimitSetzen.Setzen(trace, kundenDaten, logger);								// PIM Limits setzen
						PimMarkerAufMax.Setzen(trace, kundenDaten, logger);									// PIM Marker setzen
						TopBottomSetzen.Do(trace, kundenDaten);
						BemerkungenSetzen.Do(trace, kundenDaten);
					}

					// These checks run after the optional rebuild, so they test the newly set
					// limits when rebuilding is enabled.
					PimImLimitlinieHöhePrüfen.Prüfen(trace, kundenDaten, logger);							// PIM Limitlinie Höhe im Bereich der Grenzen
					// An empty list is passed, so no point indices are handed over to the limit
					// check.
					LimitÜberschreitungPrüfen.LimitRtlPrüfen(trace, logger, new List<int>(), kundenDaten);
					PimTopBottomPrüfen.Prüfen(trace, kundenDaten, logger);
				}
			}
		}
	}
}
