/*
 * Reads a comma-separated cable measurement export into one new trace. Each line is split at
 * commas. A header key in the first column sets trace properties, the limit or a marker. Every
 * line after a "Distance(m)" or "Frequency(MHz)" header is also read as a measurement point,
 * converted from dB to gamma. Marker positions are mapped to point indices using the point count
 * and range read earlier, so those header lines must come before the markers. Only a trace that
 * passes the final check is put into a dataset and added to the document.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;

using Calvitro.Collections;
using Calvitro.Gamma.ImportJDSU;

namespace Calvitro.Gamma.ImportJDSU
{
	class ImportJDViewCSV : IImport
	{
		/// <summary>
		/// Numbers the markers of one import (M1, M2, …). It is reset per import and raised before
		/// the range check, so a dropped marker leaves a gap in the names.
		/// </summary>
		int m_markerCounter = 0;
		/// <summary>
		/// Point count from the "Data Point" line, used by Marker to turn a value into a point
		/// index.
		/// </summary>
		int m_anzahlPoints = 0;

		#region IImport Members

		public bool Importieren(string datei, Dokument dokument, string name)
		{
			

			Datensatz datensatz = new Datensatz(dokument);
			Trace trace = new Trace(datensatz);
			Limit limit = new Limit("L1", trace);
			limit.IsOn = false;
			trace.Name = name;
			trace.CableLoss = 0;
			trace.ScaleTop = 0;
			trace.ScaleBottom = -60;
			// Without this reset, marker names would continue from the previous import.
			m_markerCounter = 0;

			using (StreamReader sr = new StreamReader(datei))
			{
				string line;
				bool lineamWert = false;
				bool lineinFreq = false;

				while (!sr.EndOfStream)
				{
					line = sr.ReadLine();
					string[] teile = line.Split(new char[] { ',' });
					// Lines without a comma are skipped, which also guarantees that teile[1]
					// exists below.
					if (teile.Length < 2)
						continue;

					// These flags are checked before the switch, so the header line that sets a
					// flag is not itself read as a point. Once set, a flag stays on for the rest
					// of the file.
					if (lineinFreq)
						MesspunktEinlesen(teile, trace);
					if (lineamWert)
						MesspunktEinlesen(teile, trace);
					switch (teile[0])
					{
						case "Date":
							ParseDatumZeit(teile[1], trace);
							break;
						case "Model":
							trace.Gerät = teile[1];
							break;
						case "Serial":
							trace.SerialNumber = teile[1];
							break;
						case "Domain":
							if (teile[1].Contains("Frequency"))
								trace.MeasurementMode = new MeasurementMode(MeasurementModes.Frequency);
							if (teile[1].Contains("Distance"))
								trace.MeasurementMode = new MeasurementMode(MeasurementModes.Distance);
							break;
						case "Cal Status":
							if (teile[1].Contains("CAL ON"))
							{
								trace.Cal = true;
							}
							else
							{
								trace.Cal = false;
							}
							break;
						case "Data Point":
							m_anzahlPoints = int.Parse(teile[1],m_cultureCalvitro);						
							break;
						case "Distance Start":
							trace.Start = double.Parse(teile[1], m_cultureCalvitro);
							break;
						case "Distance Stop":
							trace.End = double.Parse(teile[1],m_cultureCalvitro);
							break;
						case "Start Frequency (MHz)":
							trace.StartFrequency = double.Parse(teile[1],m_cultureCalvitro);
							// Start follows the frequency only if a Domain line earlier in the
							// file already selected frequency mode.
							if (trace.MeasurementMode.Mode == MeasurementModes.Frequency)
								trace.Start = trace.StartFrequency;
							break;
						case "Stop Frequency (MHz)":
							trace.StopFrequency = double.Parse(teile[1], m_cultureCalvitro);
							if (trace.MeasurementMode.Mode == MeasurementModes.Frequency)
								trace.End = trace.StopFrequency;
							break;
						case "Windowing":
							// Any value not containing "Rectangular" falls back to normal
							// windowing.
							trace.DTFWindowingMode = DTFWindowingModes.NormalMode;
							if (teile[1].Contains("Rectangular"))
								trace.DTFWindowingMode = DTFWindowingModes.Rectangle;
							break;
						case "Limit line":
							if (teile[1].Contains("On"))
								limit.IsOn = true;
							break;
						case "Limit value":
							// Both heights get the same value, giving a flat limit line.
							limit.StartHeight = double.Parse(teile[1],m_cultureCalvitro);
							limit.EndHeight = double.Parse(teile[1],m_cultureCalvitro);
							break;
						case "Loss [dB/ft] @ 1 GHz":
							trace.CableLoss = Parse(teile[1]);
							break;
						case "Velocity":
							trace.RelativePropagationVelocy = Parse(teile[1]);
							break;
						case "Marker1":
							Marker(teile[1],trace);
							break;
						case "Marker2":
							Marker(teile[1],trace);
							break;
						case "Marker3":
							Marker(teile[1],trace);
							break;
						case "Marker4":
							Marker(teile[1],trace);
							break;
						case "Marker5":
							Marker(teile[1],trace);
							break;
						case "Marker6":
							Marker(teile[1],trace);
							break;
						case "Distance(m)":
							lineamWert = true;
							break;
						case "Frequency(MHz)":
							lineinFreq = true;
							break;
					}
				}
			}
			// On failure the method returns false before anything is added to the document.
			if (VnaImportHelfer.Helfer.IsTraceFehlerhaft(trace)) //Fehlerhaften import überprüfen
				return false;

			trace.Limits.Add(limit);
			// Relies on Main.Application having been set by the plugin's Load.
			trace.AusgelesenVon = Main.Application.User.LoginName;
			datensatz.Name = trace.Name;

			dokument.Datensätze.Add(datensatz);
			datensatz.Traces.Add(trace);
			return true;
		}
		/// <summary>
		/// Fügt einen einzelnen Messpunkt Gamma dem Trace hinzu
		/// </summary>
		/// <param name="dB">Leitung[m] oder Frequenz[MHz] und dB Wert</param>
		/// <param name="trace">Trace Objekt in das der Messpunkt geschreibt wird</param>
		private void MesspunktEinlesen(string[] dB, Trace trace)
		{
			if (dB.Length < 2)
				return;

			if (trace.MeasurementMode.Mode == MeasurementModes.Distance)
			{
				// In distance mode the second column is the dB value. End is overwritten by every
				// point, so it ends as the last row's distance.
				trace.GammaPoints.Add(Umrechnungen.DBnachGamma(Parse(dB[1])));
				trace.End = Parse(dB[0]);
			}
			else
			{
				// Frequency rows take their dB value from the fourth column.
				trace.GammaPoints.Add(Umrechnungen.DBnachGamma(Parse(dB[3])));
			}
		}

        /// <summary>
        /// Konvert einen zahlen String in ein double Wert.
        /// </summary>
        /// <param name="zahl">Zahlen String</param>
        /// <returns>Zahlen Wert als double</returns>
        public double Parse(string zahl)
		{
			CultureInfo ci = CultureInfo.CreateSpecificCulture("de-de");
			NumberStyles style = NumberStyles.Number;
			// With the German culture the comma is the decimal separator, so "1.25" becomes "1,25"
			// and parses as 1.25.
			zahl = zahl.Replace('.', ','); //Endpoints mit, ersetzen
			double z;

			// If parsing fails, TryParse leaves z at 0, so 0 is returned instead of an exception.
			double.TryParse(zahl, style, ci, out z);
			return z;
		}

		/// <summary>
		/// Setzt die Marker der Datei im Trace in der x-Achse 1/100 m oder 1/100 MHz
		/// </summary>
		/// <param name="parameter">Zahlen String</param>
		/// <param name="trace">Trace Object in das der neue Marker kommt</param>
		private void Marker(string parameter, Trace trace)
		{
			if (parameter.Contains(" none")) //Marker nicht vorhanden
				return;

			m_markerCounter++;
			Marker marker = new Marker("M" + m_markerCounter, trace);
			// The file value is in hundredths, e.g. "1250" gives 12.5.
			double x = double.Parse(parameter, m_cultureCalvitro) / 100.0;
			marker.IsOn = true;
			//Marker nach Point umrechnen
			if (trace.MeasurementMode.Mode == MeasurementModes.Frequency)
			{
				// Markers outside the frequency span are dropped without being added to the trace.
				if (x < trace.StartFrequency || trace.StopFrequency < x) //außerhalb des Bereichs
					return;
				int point = Umrechnungen.WertNachPoint(m_anzahlPoints, trace.StartFrequency, trace.StopFrequency, x);
				marker.PositionUnChecked = point;
				trace.Markers.Add(marker);
			}

			if (trace.MeasurementMode.Mode == MeasurementModes.Distance)
			{
				// In distance mode the valid range is 0 to the current End. End may still change
				// if more point rows follow.
				if (x < 0 || x > trace.End) //außerhalb des Bereichs
					return;
				int point = Umrechnungen.WertNachPoint(m_anzahlPoints, trace.Start, trace.End, x);
				marker.PositionUnChecked = point;
				trace.Markers.Add(marker);
			}
		}

		/// <summary>
		/// Speichert das Datum aus dem Auslesedatum in Trace.Zeit 
		/// </summary>
		/// <param name="datum"></param>
		/// <param name="trace"></param>
		private void ParseDatumZeit(string datum, Trace trace)                  //02/23/2020 12:01:04
		{
			// For "MM/dd/yyyy hh:mm:ss", the first 11 characters split at '/' into month, day and
			// "yyyy " with a trailing space, which int.Parse accepts. The rest splits at ':' into
			// hour, minute and second.
			string[] zeitDatum = datum.Substring(0, 11).Split(new char[] { '/' });
			string[] zeit = datum.Substring(11, datum.Length - 11).Split(new char[] { ':' });
			trace.Zeit = new DateTime(int.Parse(zeitDatum[2], m_cultureCalvitro), int.Parse(zeitDatum[0], m_cultureCalvitro), int.Parse(zeitDatum[1], m_cultureCalvitro), int.Parse(zeit[0], m_cultureCalvitro), int.Parse(zeit[1], m_cultureCalvitro), int.Parse(zeit[2], m_cultureCalvitro));
		}

		public string[] Endungen
		{
			get { return new string[] { "csv" }; }
		}

		public string Name
		{
			get { return "JD Viewer csv"; }
		}

		public int Priorität
		{
			get { return 11; }
		}

		static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");
		#endregion



	}
}
