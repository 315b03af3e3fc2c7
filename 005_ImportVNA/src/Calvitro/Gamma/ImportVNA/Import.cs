/*
 * Decides which reader handles a VNA file. After a checksum test it scans every line, trimmed and
 * uppercased, refuses setup and export files, and collects the FILE_MODE and MODEL entries. It
 * then hands the file name to one of three importers, which open and read the file again, and
 * returns that importer's result. A DTF+RL mode wins over everything, a file with neither mode nor
 * model goes to ImportVNAmaster, and a file with both and a listed model goes to
 * ImportVNAAnritsu331E; any other combination is refused.
 */
using versionInt = System.Int64;
using StatusTypen = System.Int64;
using System;
using System.Collections.Generic;
using Calvitro.Gamma;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Calvitro.Gamma.ImportVNA
{
	internal class Import: IImport
	{
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");

        /// <summary>
        /// Only ANRITSU is ever assigned, so every KEY=VALUE line is read under that section.
        /// </summary>
        private enum VnaAbschnitt
		{
			ANRITSU= 0,
			APPsetup,
			APPconfiguration,
			APPdata
		}

        /// <summary>
        /// The name is passed on unchanged as the plot name of the chosen importer.
        /// </summary>
        public bool Importieren(string datei, Dokument dokument, string name)
		{
			// The checksum is checked before any parsing; a failure shows a translated message and
			// stops the import.
			if (!Prüfsumme.Checksumme.ChecksummeÜberprüfen(datei))
			{
				MessageBox.Show(string.Format(Calvitro.GlobalTranslatorService.Translate("Checksumme für die Datei {0} nicht gültig.", "", "de"), datei));
				return false;
			}

			VnaAbschnitt abschnitt = VnaAbschnitt.ANRITSU;
			Dictionary<string, Marker> hashMarker = new Dictionary<string, Marker>();
			List<Marker> markers = new List<Marker>();
            string plotName = name;
			string serialNumber = string.Empty;
			IMeasurementMode measumentMode = null;
			List<int> filePorts = new List<int>();
			// Set by FILE_MODE=DTF+RL; once true it stays true even if a later FILE_MODE line
			// appears.
			bool rtlLimit = false;

			using (StreamReader reader = new StreamReader(datei))
			{
				while (!reader.EndOfStream)
				{
					// Because of the uppercasing, every comparison below is made against capitals,
					// including the values of KEY=VALUE lines.
					string s = reader.ReadLine().Trim().ToUpper();

					//File is a deviceSetupFile (Gerätesetup)
					if (s == "TYPE=SETUP")
					{
						MessageBox.Show(string.Format(Calvitro.GlobalTranslatorService.Translate("Die Datei {0} ist eine Geräte Setup Datei , laden nicht möglich", "", "de"), datei));
						return false;
					}

					//File is an export file
					if (s == "DAT-EXPORT")
					{
						MessageBox.Show(string.Format(Calvitro.GlobalTranslatorService.Translate("Die Datei {0} ist eine Export-Export Datei , laden nicht möglich", "", "de"), datei));
						return false;
					}

					// An <ANRITSU> tag resets the section, and a line starting with MKR_CHAN and
					// digits empties the marker table without being parsed as KEY=VALUE.
					switch (s)
					{
						case "<ANRITSU>":
							abschnitt = VnaAbschnitt.ANRITSU;
							continue;
						default:
							// alter Marker wird verworfen
							Match match = System.Text.RegularExpressions.Regex.Match(s, @"^MKR_CHAN\d+");
							if (match.Success)
							{
								hashMarker.Clear();
								continue;
							}
							break;
					}

					// The key may hold only digits, capitals and underscores, and the value needs
					// at least one character; lines of any other shape are ignored.
					Match matchAll = System.Text.RegularExpressions.Regex.Match(s, @"^([0-9A-Z_]+)=(.+)$");
					if (matchAll.Success)
					{
						string befehl = matchAll.Groups[1].Value;
						string stringWert = matchAll.Groups[2].Value;
						
						Match match;

						switch (abschnitt)
						{
							case VnaAbschnitt.ANRITSU:
								switch (befehl)
								{
									case "FILE_MODE":
										// Values not listed here leave measumentMode unchanged;
										// DTF+RL sets no mode, only the flag.
										switch (stringWert)
										{
											case "CL": 
												measumentMode = new MeasurementMode(MeasurementModes.ScalarLoss);
												break;
											case "RL": 
												measumentMode = new MeasurementMode(MeasurementModes.Reflection);
												break;
											case "DTF-RL": 
												measumentMode = new MeasurementMode(MeasurementModes.DTF_RL);
												break;
											case "DTF-SWR": 
												measumentMode = new MeasurementMode(MeasurementModes.DTF_VSWR);
												break;
											case "SWR": 
												measumentMode = new MeasurementMode(MeasurementModes.VSWR);
												break;
											case "DTF+RL": 
												rtlLimit = true;
												break;
										}
										break;
									case "MODEL":
										// Keeps the text before the first slash, so MODEL=ABC/12
										// gives ABC; a value starting with a slash leaves
										// serialNumber empty.
										match = System.Text.RegularExpressions.Regex.Match(stringWert, @"^[^/]+");
										if (match.Success) serialNumber = match.Value;
										break;
								}
								break;
						}
					}
				}
			}

			// Checked first, so a DTF+RL file goes to this importer whatever its MODEL line says.
			if (rtlLimit) //DTF+RTL Workaround, old, but working
			{
				var importDTfPlusRTL= new ImportVNAdtfPlusRTL();
				return importDTfPlusRTL.Importieren(datei, dokument, name);
			}
			
			
			
			// Reached when no listed FILE_MODE value and no MODEL line were found.
			if (measumentMode == null && serialNumber == "") //Common File with DTF Calibration
			{
				var planIMport = new ImportVNAmaster();
				return planIMport.Importieren(datei, dokument, name);
			}
			
			if (measumentMode != null && serialNumber != "") //Modern VNA File
			{
				// The first model is matched as a prefix and the others only exactly; since the
				// text was uppercased, lowercase model names in the file still match.
				if (serialNumber.StartsWith("S331E", StringComparison.Ordinal) || serialNumber == "S332E" ||
					serialNumber == "S362E" || serialNumber == "MW82119B")
				{
					var vnaSerie331 = new ImportVNAAnritsu331E();
					return vnaSerie331.Importieren(datei, dokument, name);
				}
            }
			
            // Reached when only one of mode and model was found, or the model is not listed; no
            // message is shown in this case.
            return false;
        }

		public string[] Endungen
		{
			get
			{
				// The extension is given without a leading dot.
				return new string[1] { "vna" };
			}
		}

		public string Name
		{
			get { return "Anritsu VNA"; }
		}

		public int Priorität
		{
			get { return 9; }
		}
	}
}
