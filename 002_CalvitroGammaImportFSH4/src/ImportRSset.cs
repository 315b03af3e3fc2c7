/*
 * Imports one measurement file. An external converter writes it as CSV into a shared temp file,
 * which is split into lines of ';'-separated fields. Unit and measurement mode are read first,
 * because the mode may replace the trace with an analyzer trace. One pass over all rows then fills
 * settings by key and records where the marker block and the point data start. Frequencies,
 * timestamp, points, analyzer scale, markers and limits follow in a fixed order, each using values
 * set earlier. The result is added to the document as a new data set.
 */
using Calvitro.Gamma.ImportFSH4;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Calvitro.Gamma.ImportFSH4
{
    internal class ImportRSset : IImport
    {
        /// <summary>
        /// Returns true whenever it finishes. A missing converter, a missing CSV or an unparsable
        /// value ends it with an exception instead.
        /// </summary>
        public bool Importieren(string datei, Dokument dokument, string dateiName)
        {
            //Der Datensatz in den der Trace importiert wird
            Datensatz datensatz = new Datensatz(dokument);
            // Raw Hz text of the "Center Frequency" row, later passed to F1F2zuweisen as the
            // center.
            string spanAnalyser = string.Empty;
            // Raw Hz text of the "Span" row. If this text or the center text stays empty,
            // F1F2zuweisen throws when parsing it.
            string span = string.Empty;
            //Anzahl der Messpunkte in der Messung
            int anzahlMesspunkte = 0; // Anzahl der Messpunkte in der Messung
            // der Index ab dem die Messpunkt im Array stehen
            int messpunktIndex = 0;        // der Index ab dem die Messpunkt im Array stehen
            int markerStartIndex = 0; // eine Zahl größer 0 gibt den Startindex der Zeilen vor, in denen die Marker werte stehen
            // Fixed temp folder and file name, shared by every import in the process.
            var pfad = Path.Combine(Path.GetTempPath(), "Mesprove");
            var pfad2 = pfad + Path.DirectorySeparatorChar + "temp.csv";
            if (!Directory.Exists(pfad))
                Directory.CreateDirectory(pfad);
            File.Delete(pfad2);
            var proc = new Process();
            // If no converter is found, Process.Start throws before any file is read.
            proc.StartInfo.FileName = KonverterPfad();
            proc.StartInfo.Arguments = "-ConvertToCSV \"" + datei + "\" \"" + pfad2 + "\"";
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.Start();
            // Blocks until the converter has exited, so the CSV is complete before it is read.
            proc.WaitForExit();
            // The temp file is reused across imports and deleted before each conversion, so a
            // failed conversion leaves no CSV to read.
            string rsDatei = File.ReadAllText(pfad2);
            var plotZeilen = StringInArrayZerlegen.Zerlegen(rsDatei);
            var trace = new Trace(datensatz);
            TraceAnlyzer traceAnalyzer = null;
            // Read before MessModus and the scan, because mode selection, ReferenceLevel,
            // BottomWert and the point conversion all depend on it.
            var maßeinheit = Maßeinheit.Auslesen(plotZeilen);
            var datumUhrzeit = new DatumUhrzeit();
            // Only the Spectrum mode sets traceAnalyzer, and then trace and traceAnalyzer refer to
            // the same object. In every other mode traceAnalyzer stays null, so the null checks
            // below choose between analyzer and plain trace.
            MessModus.Auslesen(ref trace, plotZeilen, maßeinheit, ref traceAnalyzer, datensatz);
            // Namensfilter collects characters backwards up to the last backslash or slash, so reversing
            // yields the file name in its correct order.
            trace.Name = StringZerlegen.Namenumdrehen(StringZerlegen.Namensfilter(datei));
            if (traceAnalyzer != null)
                traceAnalyzer.Name = trace.Name;
            for (int indexZeilen = 0; indexZeilen < plotZeilen.Count; indexZeilen++)
            {
                var name = StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 0);
                // Only the first row whose key begins with "Marker" is recorded, and continue
                // keeps that row out of the switch. Later Marker rows match no case.
                if (markerStartIndex == 0)
                    if (name.Length >= 6)
                        if (name.Substring(0, 6) == "Marker")
                        {
                            markerStartIndex = indexZeilen;
                            continue;
                        }

                switch (name)
                {

                    // BottomWert subtracts from ScaleTop as it stands, so in dB files the bottom
                    // depends on the Ref Level row coming earlier.
                    case "Range":
                        BottomWert(maßeinheit, trace, plotZeilen, indexZeilen, traceAnalyzer);
                        break;
                    case "VBW":
                        // The analyzer-only settings are dropped when no analyzer trace exists.
                        if ((traceAnalyzer != null))
                            traceAnalyzer.VBW_Setting = double.Parse((StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1)), m_cultureDe);
                        break;
                    case "RBW":
                        if ((traceAnalyzer != null))
                            traceAnalyzer.RBW_Setting = double.Parse((StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1)), m_cultureDe);
                        break;
                    case "RF Attenuator":
                        if ((traceAnalyzer != null))
                            traceAnalyzer.Attenuation = double.Parse((StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1)), m_cultureDe);
                        break;
                    case "Pre-Amplifier":
                        AnalyserVorverstärker(traceAnalyzer, plotZeilen, indexZeilen);
                        break;
                    case "Ref Level":
                        ReferenceLevel(maßeinheit, trace, plotZeilen, indexZeilen, traceAnalyzer);
                        break;
                    // For frequency modes, F1F2zuweisen later overwrites Start and End with the
                    // frequencies. For the DTF modes these distance values stay.
                    case "Stop Distance":
                        trace.End = double.Parse((StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1)), m_cultureDe);
                        break;
                    case "Start Distance":
                        trace.Start = double.Parse(StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1), m_cultureDe);
                        break;
                    // The header row itself holds no point, so the data starts on the next row.
                    // Whichever of the two headers comes last wins.
                    case "Frequency [Hz]":
                        messpunktIndex = indexZeilen + 1;
                        break;
                    case "Distance [m]":
                        messpunktIndex = indexZeilen + 1;
                        break;
                    // Stays 0 if the row is absent, and MesspunkteAuslesen then reads every row
                    // after the data header.
                    case "Number of Points":
                        anzahlMesspunkte = int.Parse((StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1)), m_cultureDe);
                        break;
                    case "Span":
                        span = StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1);
                        // Converts Hz to MHz, so "200000000" becomes 200. The raw text is also
                        // kept for F1F2zuweisen.
                        if (traceAnalyzer != null)
                            traceAnalyzer.FrequencySpan = double.Parse(span, m_cultureDe) / 1000000;
                        break;
                    case "Center Frequency":
                        spanAnalyser = StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1);
                        if (traceAnalyzer != null)
                            traceAnalyzer.Center = double.Parse(spanAnalyser, m_cultureDe) / 1000000;
                        break;
                    case "Cable Model":
                        KabelTyp(trace, plotZeilen, indexZeilen);
                        break;
                    // User Cable Loss and Loss both write CableLoss, so the later of the two rows
                    // wins.
                    case "User Cable Loss":
                        UserKabelTyp(plotZeilen, trace, indexZeilen);
                        break;
                    case "Loss":
                        ZPHcableLoss(trace, plotZeilen, indexZeilen);
                        break;
                    case "Velocity Factor":
                        trace.RelativePropagationVelocy = double.Parse(StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1), m_cultureDe);
                        break;
                    case "TG Power":
                        trace.OutputPower = double.Parse(StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1), m_cultureDe);
                        if (traceAnalyzer != null)
                            traceAnalyzer.OutputPower = double.Parse(StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1), m_cultureDe);
                        break;
                    case "Firmware Version":
                        trace.SoftwareVersion = StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1);
                        if (traceAnalyzer != null)
                            traceAnalyzer.SoftwareVersion = StringZerlegen.Zerlegen(plotZeilen[indexZeilen], 1);
                        break;
                    case "Instrument":
                        SerienNummer(trace, plotZeilen, indexZeilen, traceAnalyzer);
                        break;
                    case "Calibration State":
                        Kalibrierung(plotZeilen, indexZeilen, traceAnalyzer, trace);
                        break;
                    case "Time":
                        datumUhrzeit.ZeitEinlesen(plotZeilen, indexZeilen, datumUhrzeit);
                        break;
                    case "Date":
                        datumUhrzeit.DatumEinlesen(plotZeilen, indexZeilen, datumUhrzeit);
                        break;

                }
            }

            // Runs after the scan because span and center may appear in any row order.
            F1F2zuweisen.Auslesen(trace, traceAnalyzer, span, spanAnalyser, m_cultureDe);
            // Throws if the Date or Time row was missing, since the empty parts cannot be parsed.
            datumUhrzeit.ZeitDatumZuweisen(trace, datumUhrzeit, m_cultureDe);
            if (traceAnalyzer != null)
                traceAnalyzer.Zeit = trace.Zeit;
            // Needs the mode and the data start from the scan, and Start and End for the DTF
            // fallback.
            MesspunkteAuslesen.Auslesen(trace, anzahlMesspunkte, messpunktIndex, maßeinheit, plotZeilen, m_cultureDe, traceAnalyzer);
            // Runs after the points because it scans the analyzer's GammaPoints. It replaces the
            // RefLevel and ScalePerDiv set inside MesspunkteAuslesen.
            if (traceAnalyzer != null)
                AnalyserTopBottom(traceAnalyzer);
            // Marker positions are mapped onto the point count and the Start/End range, so this
            // must follow the point reading and F1F2zuweisen. Limits needs the same final range.
            MarkerErstellen.Auslesen(trace, markerStartIndex, plotZeilen, traceAnalyzer, m_cultureDe);
            Limits.Auslesen(trace, plotZeilen, traceAnalyzer, m_cultureDe);
            // Exactly one trace is added. It is the analyzer when one exists, which in spectrum
            // mode is the same object as trace, and the plain trace otherwise.
            if (traceAnalyzer != null)
            {
                trace.AusgelesenVon = Main.Application.User.LoginName;
                datensatz.Name = traceAnalyzer.Name;
                dokument.Datensätze.Add(datensatz);
                datensatz.Traces.Add(traceAnalyzer);
            }
            else
            {
                trace.AusgelesenVon = Main.Application.User.LoginName;
                datensatz.Name = trace.Name;
                dokument.Datensätze.Add(datensatz);
                datensatz.Traces.Add(trace);
            }

            return true;
        }

        /// <summary>
        /// The installed InstrumentView; without it the converter beside the plug-in, where the build
        /// lays its stand-in (stubs/InstrumentView).
        /// </summary>
        private static string KonverterPfad()
        {
            var installiert = Path.Combine("C:\\", "Program Files (x86)", "Rohde-Schwarz", "InstrumentView", "InstrumentView.exe");
            // Folder of the loaded plug-in assembly, taken from its CodeBase URI as a local path.
            var nebenPlugin = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ImportRSset).Assembly.CodeBase).LocalPath), "InstrumentView.exe");
            // Falls back only when the installed converter is missing and the neighbouring one
            // exists. Otherwise the install path is returned even if it does not exist.
            if (!File.Exists(installiert) && File.Exists(nebenPlugin))
                return nebenPlugin;
            return installiert;
        }

        /// <summary>
        /// Scales the analyzer around its points: 20 above the highest and 20 below the lowest,
        /// both cut toward zero to tens. Example: points from -85 to -32 give -12 and -105, then
        /// -10 and -100. RefLevel becomes -10 and ScalePerDiv becomes -(90/10) = -9.
        /// </summary>
        private static void AnalyserTopBottom(TraceAnlyzer traceAnalyzer)
        {

            double max2 = Double.MinValue;
            double min2 = Double.MaxValue;
            foreach (var p in traceAnalyzer.GammaPoints)
            {
                if (p > max2)
                    max2 = p;
                if (p < min2)
                    min2 = p;
            }
            max2 += 20;
            min2 -= 20;
            max2 = Auf10erStelleRunden(max2);
            min2 = Auf10erStelleRunden(min2);
            traceAnalyzer.RefLevel = max2;
            var Skalierung = (max2 - min2) / 10;
            traceAnalyzer.ScalePerDiv = -Math.Round(Skalierung, 0);
        }


        /// <summary>
        /// Math.Truncate cuts toward zero, so -105 gives -100 and 105 gives 100.
        /// </summary>
        static double Auf10erStelleRunden(double wert)
        {
            return Math.Truncate(wert / 10) * 10;
        }

        /// <summary>
        /// Only the presence of the Calibration State row matters: Cal is set without reading the
        /// row's value.
        /// </summary>
        private static void Kalibrierung(System.Collections.Generic.List<string> plotZeilen, int index, TraceAnlyzer traceAnalyzer, Trace trace)
        {
            trace.Cal = true;
        }

        /// <summary>
        /// The value's first four characters become Gerät, and everything from index 6 on becomes
        /// the serial number, so characters 4 and 5 are dropped. A value shorter than six
        /// characters makes Substring throw.
        /// </summary>
        private static void SerienNummer(Trace trace, System.Collections.Generic.List<string> plotZeilen, int index, TraceAnlyzer traceAnalyzer)
        {
            var serialNumber = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            trace.Gerät = serialNumber.Substring(0, 4);
            serialNumber = serialNumber.Substring(6);
            trace.SerialNumber = serialNumber;
            if (traceAnalyzer != null)
                traceAnalyzer.SerialNumber = serialNumber;
        }

        private static void ZPHcableLoss(Trace trace, System.Collections.Generic.List<string> plotZeilen, int index)
        {
            var cableLoss = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            // The placeholder "- - -" counts as a loss of 0.
            if (cableLoss == "- - -")
                cableLoss = "0";
            trace.CableLoss = double.Parse(cableLoss, m_cultureDe);

        }

        private static void UserKabelTyp(System.Collections.Generic.List<string> plotZeilen, Trace trace, int index)
        {
            string cableLoss = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            if (cableLoss == "- - -")
                cableLoss = "0";
            trace.CableLoss = double.Parse(cableLoss, m_cultureDe);
        }

        private static void KabelTyp(Trace trace, System.Collections.Generic.List<string> plotZeilen, int index)
        {
            var cableTyp = StringZerlegen.Zerlegen(plotZeilen[index], 1);
            if (cableTyp == "- - -")
                return;
            if (cableTyp == "<none>")
                return;
            trace.Bemerkung = Calvitro.GlobalTranslatorService.Translate("Kabeltyp ", "", "de") + cableTyp;

        }

        /// <summary>
        /// A dB file takes ScaleTop from the Ref Level value, and other units get 3. Rlm forces 0
        /// in any unit; the mode is already set, since MessModus runs before the scan.
        /// </summary>
        private static void ReferenceLevel(string maßeinheit, Trace trace, System.Collections.Generic.List<string> plotZeilen, int index, TraceAnlyzer traceAnalyzer)
        {
            if (maßeinheit == "dB")
            {
                trace.ScaleTop = double.Parse(StringZerlegen.Zerlegen(plotZeilen[index], 1), m_cultureDe);
            }
            else
                trace.ScaleTop = 3;
            if (trace.MeasurementMode != null)
                if (trace.MeasurementMode.Mode == MeasurementModes.Rlm)
                    trace.ScaleTop = 0;
        }

        /// <summary>
        /// PreAmpMode is cleared whenever an analyzer exists. PreAmpStatus becomes true only for
        /// the exact value "On" and is otherwise left as it was.
        /// </summary>
        private static void AnalyserVorverstärker(TraceAnlyzer traceAnalyzer, System.Collections.Generic.List<string> plotZeilen, int index)
        {
            if (traceAnalyzer != null)
            {
                traceAnalyzer.PreAmpMode = false;
                var Wert = StringZerlegen.Zerlegen(plotZeilen[index], 1);
                if (Wert == "On")
                    traceAnalyzer.PreAmpStatus = true;
            }
        }

        /// <summary>
        /// In dB files the bottom is ScaleTop minus the range, so a ScaleTop of 0 and a range of 50
        /// give -50; other units get 1. The value is parsed in every unit, so a non-numeric range
        /// throws either way.
        /// </summary>
        private static void BottomWert(string maßeinheit, Trace trace, System.Collections.Generic.List<string> plotZeilen, int index, TraceAnlyzer traceAnalyzer)
        {
            var bottomPoint = Double.Parse((StringZerlegen.Zerlegen(plotZeilen[index], 1)), m_cultureDe);
            if (maßeinheit == "dB")
            {
                trace.ScaleBottom = trace.ScaleTop - bottomPoint;
            }
            else
                trace.ScaleBottom = 1;

        }

        #region ImportBase speziefisch
        public string[] Endungen
        {
            get
            {
                return new string[] { "set"};
            }
        }
        public string Name
        {
            get { return "R&S"; }
        }
        public int Priorität
        {
            get { return 31; }
        }
        #endregion

       
        /// <summary>
        /// German culture uses ',' as the decimal separator and '.' to group thousands, so
        /// double.Parse reads "1,5" as 1.5 and "1.000" as 1000.
        /// </summary>
        private static CultureInfo m_cultureDe = CultureInfo.CreateSpecificCulture("de-de");
    }
}
