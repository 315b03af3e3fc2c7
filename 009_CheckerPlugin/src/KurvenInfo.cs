/*
 * Summarises the loaded traces for the log, grouped by measurement mode. Each group method picks
 * the traces of its modes and turns each one into a settings text, such as frequencies, cable
 * loss, propagation factor or measuring time. It then counts identical texts and logs one info
 * entry per distinct text with its count, so ten identical sweeps appear as a single line. Every
 * group follows the same three steps: build the list, count it with
 * ZählenWieOftEinStringVorhandenIst, and log it with LoggerErstellen. Nothing is kept between
 * calls, and each run starts from empty lists.
 */
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;
using System.Collections.Generic;

namespace Checker_Plugin
{
	internal static class KurvenInfo
	{
		/// <summary>
		/// Runs the groups in a fixed order, so the log lists DTF first and PIM sweep last; a group
		/// with no matching trace logs nothing.
		/// </summary>
		public static void KurvenInformation(IList<Trace> traces, ILogger logger)
		{
			DTFMessungen(traces, logger);
			RTLMessungen(traces, logger);
			CLMessungen(traces, logger);
			TMMessungen(traces, logger);
			TimeBaseMessungen(traces, logger);
			DTPMessungen(traces, logger);
			PimIM3Messungen(traces, logger);
			PimSweepMessungen(traces, logger);
		}

		private static void PimSweepMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				// Both sweep modes are handled alike; the casts below assume every trace in these
				// modes is a TraceSweepPIM and throw otherwise.
				if (trace.MeasurementMode.Mode == MeasurementModes.PIMSweep || trace.MeasurementMode.Mode == MeasurementModes.PIMSweep2)
				{
					string strF2Stop, strF2Start, strF1Stop, strF1Start;
					// Frequencies are stored in Hz, and dividing by 1000000 gives MHz, e.g.
					// 1805000000 becomes "1805".
					strF1Start = Auf5StellenAnzeigeFestlegen(((TraceSweepPIM)trace).F1Start / 1000000);              // /1000000 für MHz statt Hz
					strF1Stop = Auf5StellenAnzeigeFestlegen(((TraceSweepPIM)trace).F1Stop / 1000000);
					strF2Start = Auf5StellenAnzeigeFestlegen(((TraceSweepPIM)trace).F2Start / 1000000);
					strF2Stop = Auf5StellenAnzeigeFestlegen(((TraceSweepPIM)trace).F2Stop / 1000000);
					string daten = "F1 Start " + strF1Start + " MHz  F1 Stop " + strF1Stop + " F2 Start " + strF2Start + " MHz  F2 Stop " + strF2Stop + " MHz";

					InfoTexte.Add(daten);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Sweep PIM ");
		}

		private static void PimIM3Messungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				if (trace.MeasurementMode.Mode == MeasurementModes.PIMIM3 || trace.MeasurementMode.Mode == MeasurementModes.PIMIM32)
				{
					string strFreq1, strFreq2, strZeit;
					strFreq1 = Auf5StellenAnzeigeFestlegen(((TracePIMFrequency)trace).Frequency1 / 1000000);              // /1000000 für MHz statt Hz
					strFreq2 = Auf5StellenAnzeigeFestlegen(((TracePIMFrequency)trace).Frequency2 / 1000000);
					// This is the only group that adds a time value; it is taken from the trace's
					// End and labelled in seconds.
					strZeit = Auf5StellenAnzeigeFestlegen(((Trace)(TracePIMFrequency)trace).End);
					string daten = "F1 " + strFreq1 + " MHz  F2 " + strFreq2 + " MHz " + strZeit + " s";

					InfoTexte.Add(daten);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Pim vs. Time ");
		}

		private static void DTPMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				// Both DTP modes share one summary; the frequencies come from the
				// TraceDistanceToPIM fields and are converted from Hz to MHz as in the PIM
				// methods.
				if (trace.MeasurementMode.Mode == MeasurementModes.DTPF1 || trace.MeasurementMode.Mode == MeasurementModes.DTPF2)
				{
					// Informationen für Kabel Dämpfung, Verkürzungsfaktor und Frequenz

					string DaempfungKabel = Auf5StellenAnzeigeFestlegen(((TraceDistanceToPIM)trace).CableLoss);
					string VerkFaktor = Auf5StellenAnzeigeFestlegen(((TraceDistanceToPIM)trace).RelativePropagationVelocy);
					// The label prefix goes through the translator, so the logged text depends on
					// the active language.
					string F1F2 = GlobalTranslatorService.Translate("Verk. F1 ", "", "de") + Auf5StellenAnzeigeFestlegen(((TraceDistanceToPIM)trace).Frequency1 / 1000000) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(((TraceDistanceToPIM)trace).Frequency2 / 1000000) + " MHz";
					string daten = DaempfungKabel + " dB/m " + VerkFaktor + " " + F1F2;

					InfoTexte.Add(daten);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Distance to Pim ");
		}

		private static void TimeBaseMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				// Uses the same text layout as the DTP summary, but start and stop frequency are
				// printed as stored on the trace, without division.
				if (trace.MeasurementMode.Mode == MeasurementModes.Time)
				{
					// Informationen für Kabel Dämpfung, Verkürzungsfaktor und Frequenz

					string DaempfungKabel = Auf5StellenAnzeigeFestlegen(trace.CableLoss);
					string VerkFaktor = Auf5StellenAnzeigeFestlegen(trace.RelativePropagationVelocy);
					string F1F2 = GlobalTranslatorService.Translate("Verk. F1 ", "", "de") + Auf5StellenAnzeigeFestlegen(trace.StartFrequency) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(trace.StopFrequency) + " MHz";
					string daten = DaempfungKabel + " dB/m " + VerkFaktor + " " + F1F2;

					InfoTexte.Add(daten);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Time Base ");
		}

		private static void TMMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				// Three modes are pooled under one "Transmission " heading, so identical settings
				// from different ones of these modes are counted together.
				if (trace.MeasurementMode.Mode == MeasurementModes.TrustMonitorRT || trace.MeasurementMode.Mode == MeasurementModes.TrustMonitor || trace.MeasurementMode.Mode == MeasurementModes.Scalar)
				{
					// Informationen für F1 und F2

					double start = trace.StartFrequency;
					double stop = trace.StopFrequency;

					// If either frequency is 0, the trace's own range Start/End is printed
					// instead; e.g. StartFrequency 0 and StopFrequency 2700 prints Start and End,
					// not 0 and 2700.
					if (start == 0 || stop == 0)
					{
						start = trace.Start;
						stop = trace.End;
					}

					string F1F2 = "F1 " + Auf5StellenAnzeigeFestlegen(start) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(stop) + " MHz";

					InfoTexte.Add(F1F2);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Transmission ");
		}

		private static void CLMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				if (trace.MeasurementMode.Mode == MeasurementModes.CL)
				{
					// Informationen für F1 und F2

					double start = trace.StartFrequency;
					double stop = trace.StopFrequency;

					// Uses the same fallback to Start/End as the transmission summary.
					if (start == 0 || stop == 0)
					{
						start = trace.Start;
						stop = trace.End;
					}

					string F1F2 = "F1 " + Auf5StellenAnzeigeFestlegen(start) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(stop) + " MHz";

					InfoTexte.Add(F1F2);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Cable Loss ");
		}

		private static void RTLMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				if (trace.MeasurementMode.Mode == MeasurementModes.RTL)
				{
					// Informationen für F1 und F2
					double start = trace.StartFrequency;
					double stop = trace.StopFrequency;

					// Uses the same fallback to Start/End as the transmission summary.
					if (start == 0 || stop == 0)
					{
						start = trace.Start;
						stop = trace.End;
					}

					string F1F2 = "F1 " + Auf5StellenAnzeigeFestlegen(start) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(stop) + " MHz";

					InfoTexte.Add(F1F2);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Return Loss ");
		}

		private static void DTFMessungen(IList<Trace> traces, ILogger logger)
		{
			List<string> InfoTexte = new List<string>();

			foreach (Trace trace in traces)
			{
				// Lists only traces in TrustMonitorTraceDTF mode; the text layout matches the DTP
				// and time base summaries.
				if (trace.MeasurementMode.Mode == MeasurementModes.TrustMonitorTraceDTF)
				{
					// Informationen für Kabel Dämpfung, Verkürzungsfaktor und Frequenz
					string DaempfungKabel = Auf5StellenAnzeigeFestlegen(trace.CableLoss);
					string VerkFaktor = Auf5StellenAnzeigeFestlegen(trace.RelativePropagationVelocy);
					string F1F2 = GlobalTranslatorService.Translate("Verk.| F1", "", "de") + Auf5StellenAnzeigeFestlegen(trace.StartFrequency) + " MHz  F2 " + Auf5StellenAnzeigeFestlegen(trace.StopFrequency) + " MHz";
					string daten = DaempfungKabel + " dB/m " + VerkFaktor + " " + F1F2;

					InfoTexte.Add(daten);
				}
			}

			Dictionary<string, int> KurvenAnzahl = ZählenWieOftEinStringVorhandenIst(InfoTexte);

			LoggerErstellen(logger, KurvenAnzahl, "Distance To Fault ");
		}

		/// <summary>
		/// Writes one Info entry per distinct text and passes the mode label as the entry's second
		/// argument.
		/// </summary>
		private static void LoggerErstellen(ILogger logger, Dictionary<string, int> infoTexte, string modus)
		{
			foreach (KeyValuePair<string, int> info in infoTexte)
			{
				// The count is right-aligned in three characters, e.g. count 3 gives "  3 * F1
				// ...", so counts up to 999 line up; larger counts simply get longer.
				string AnzahlUndInfo = info.Value.ToString().PadLeft(3, ' ') + " * " + info.Key;
				logger.Append(new LogItem(AnzahlUndInfo, modus, LogType.Info, null));
			}
		}

		/// <summary>
		/// Counts exact string matches, including case and spacing; an empty list gives an empty
		/// dictionary and therefore no log entries.
		/// </summary>
		private static Dictionary<string, int> ZählenWieOftEinStringVorhandenIst(List<string> strings)
		{
			Dictionary<string, int> stringAnzahl = new Dictionary<string, int>();

			foreach (string text in strings)
			{
				if (stringAnzahl.ContainsKey(text))
				{
					stringAnzahl[text]++;
				}
				else
				{
					stringAnzahl[text] = 1;
				}
			}
			return stringAnzahl;
		}

		private static string Auf5StellenAnzeigeFestlegen(double zahl)
		{
			// Converts with the current culture and pads on the left to at least four characters,
			// e.g. 700 gives " 700", 1805 gives "1805" and 2.5 gives " 2.5"; longer texts stay
			// unchanged.
			return zahl.ToString().PadLeft(4, ' ');
		}
	}
}
