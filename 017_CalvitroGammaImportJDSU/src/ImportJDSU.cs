/*
 * Imports a colon-separated text measurement file, read line by line, into a new Datensatz that
 * holds one Trace and is added to the Dokument. Importieren splits each line on ':' and strips
 * quotes and commas. It then either passes key lines to small reader methods or, once
 * MesspunkteEinlesenStarten has set m_messpunkteEinlesen, turns each following line into a gamma
 * point until m_anzahlPoints points are read. Per-tab settings collect in six Kabeldaten objects,
 * and after reading only the tab named by TabActive is applied to the trace. Marker positions and
 * on/off states arrive in two lists that MarkerErstellen pairs by index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Calvitro.Collections;

namespace Calvitro.Gamma.ImportJDSU 
{
    internal class ImportJDSU : Calvitro.Gamma.IImport
    {
        /// <summary>
        /// Point count from the last TraceLength line. Importieren does not reset it, so until such
        /// a line is read it keeps the value from an earlier import on this instance (initially 0).
        /// If it is 0 or is never reached, every remaining line is read as a point.
        /// </summary>
        private int m_anzahlPoints = 0;
        /// <summary>
        /// Chooses between key parsing and point parsing. Importieren clears it at the start of
        /// each import and again once m_anzahlPoints points are read; MesspunkteEinlesenStarten
        /// sets it.
        /// </summary>
        private bool m_messpunkteEinlesen = false;

        /// <summary>
        /// Culture for the int.Parse and double.Parse calls, which expect '.' decimals and throw on
        /// bad text.
        /// </summary>
        private static System.Globalization.CultureInfo m_cultureCalvitro = System.Globalization.CultureInfo.CreateSpecificCulture("en-en");
        /// <summary>
        /// German culture used by ParseDouble after it has replaced '.' with ','.
        /// </summary>
        private static System.Globalization.CultureInfo m_cultureDe = System.Globalization.CultureInfo.CreateSpecificCulture("de-de");

        /// <summary>
        /// Returns false without touching dokument when VnaImportHelfer rejects the trace;
        /// otherwise adds the new Datensatz with its trace and returns true.
        /// </summary>
        public bool Importieren(string datei, Dokument dokument, string name)
        {
            m_messpunkteEinlesen = false;

            Datensatz datensatz = new Datensatz(dokument);   
            Trace trace = new Trace(datensatz);

            // Default limit, switched off, attached only after the trace passes the check;
            // LimitEinlesen may add a second limit also named L1.
            Limit lim = new Limit("L1", trace);
            lim.IsOn = false;

            trace.Name = name;

            trace.CableLoss = 0;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -60;

            trace.Cal = false;

            int countPoint = 0;
            // Defaults to tab 0 when the file has no TabActive line; it indexes kabelDaten, so its
            // value lies in 0..5.
            int tabActive = 0;

            int tabCount = 6;

            // One entry per tab; keys ending in 1..6 map to indexes 0..5.
            Kabeldaten[] kabelDaten = new Kabeldaten[tabCount];
            List<string> markerPositionListe = new List<string>();
            List<string> markerIsOnListe = new List<string>();

            for (int index = 0; index < tabCount; index++)
            {
                kabelDaten[index] = new Kabeldaten();
            }

            using (System.IO.StreamReader stream = new System.IO.StreamReader(datei))
            {
                try
                {
                    while (!stream.EndOfStream)
                    {
                        string line = stream.ReadLine();

                        // A line longer than three characters whose trimmed text has ':' as its
                        // second character loses that one-character prefix and its colon. A
                        // Substring failure on short trimmed text is ignored and the line is kept
                        // unchanged.
                        if (line.Length > 3)
                        {
                            try
                            {
                                if (line.TrimStart().Substring(1, 1) == ":")
                                    line = line.TrimStart().Substring(2);
                            }
                            catch
                            { }
                        }

                        // Splitting on ':' spreads any value that contains ':' over several parts;
                        // ParseDatumZeit relies on this.
                        string[] stringArray = AnführungszeichenEntfernen(line.Split(':'));

                        if (m_messpunkteEinlesen)
                        {
                            // Only the first part is read in point mode. Example in
                            // OnePortCableLoss mode: "-60" becomes -80, then -160, before
                            // DBnachGamma. The mode here is the one from the latest Measure line,
                            // not yet the active tab's.
                            double zahl = ParseDouble(stringArray[0]);
                            if (zahl == -60) zahl = -80;

                            if (trace.MeasurementMode.Mode == MeasurementModes.OnePortCableLoss)
                                zahl *= 2;

                            trace.GammaPoints.Add(Umrechnungen.DBnachGamma(zahl));
                            countPoint++;

                            // break leaves the whole read loop, so no line after the last point is
                            // parsed.
                            if (countPoint == m_anzahlPoints)
                            {
                                m_messpunkteEinlesen = false;
                                break;
                            }
                        }
                        else
                        {
                            // Key lines need at least a key and one value.
                            if (stringArray.Length < 2)
                                continue;

                            stringArray[0] = stringArray[0].Trim();

                            // Unlisted keys are ignored.
                            switch (stringArray[0])
                            {
                                case "Measure": Messmodus(stringArray[1], trace); break;

                                case "TabMeasure1": kabelDaten[0].Modus = stringArray[1]; break;
                                case "TabMeasure2": kabelDaten[1].Modus = stringArray[1]; break;
                                case "TabMeasure3": kabelDaten[2].Modus = stringArray[1]; break;
                                case "TabMeasure4": kabelDaten[3].Modus = stringArray[1]; break;
                                case "TabMeasure5": kabelDaten[4].Modus = stringArray[1]; break;
                                case "TabMeasure6": kabelDaten[5].Modus = stringArray[1]; break;

                                // double.Parse throws on bad text, and the outer catch then stops
                                // reading and keeps what was gathered so far. For ReturnLoss these
                                // values are later replaced by the active tab's frequencies.
                                case "StartFreq": trace.StartFrequency = double.Parse(stringArray[1], m_cultureCalvitro); break;
                                case "StopFreq": trace.StopFrequency = double.Parse(stringArray[1], m_cultureCalvitro); break;

                                case "TabFrequency1": FrequenzParameter(stringArray, kabelDaten, 0); break;
                                case "TabFrequency2": FrequenzParameter(stringArray, kabelDaten, 1); break;
                                case "TabFrequency3": FrequenzParameter(stringArray, kabelDaten, 2); break;
                                case "TabFrequency4": FrequenzParameter(stringArray, kabelDaten, 3); break;
                                case "TabFrequency5": FrequenzParameter(stringArray, kabelDaten, 4); break;
                                case "TabFrequency6": FrequenzParameter(stringArray, kabelDaten, 5); break;

                                case "TabCableLoss1": kabelDaten[0].CableLoss = ParseDouble(stringArray[1]); break;
                                case "TabCableLoss2": kabelDaten[1].CableLoss = ParseDouble(stringArray[1]); break;
                                case "TabCableLoss3": kabelDaten[2].CableLoss = ParseDouble(stringArray[1]); break;
                                case "TabCableLoss4": kabelDaten[3].CableLoss = ParseDouble(stringArray[1]); break;
                                case "TabCableLoss5": kabelDaten[4].CableLoss = ParseDouble(stringArray[1]); break;
                                case "TabCableLoss6": kabelDaten[5].CableLoss = ParseDouble(stringArray[1]); break;

                                case "TabCableVelocity1": kabelDaten[0].CableVelocity = ParseDouble(stringArray[1]); break;
                                case "TabCableVelocity2": kabelDaten[1].CableVelocity = ParseDouble(stringArray[1]); break;
                                case "TabCableVelocity3": kabelDaten[2].CableVelocity = ParseDouble(stringArray[1]); break;
                                case "TabCableVelocity4": kabelDaten[3].CableVelocity = ParseDouble(stringArray[1]); break;
                                case "TabCableVelocity5": kabelDaten[4].CableVelocity = ParseDouble(stringArray[1]); break;
                                case "TabCableVelocity6": kabelDaten[5].CableVelocity = ParseDouble(stringArray[1]); break;

                                // DTFlängenParameter checks the mode that is current when this
                                // line is read, so a TabDistance line that comes before the
                                // Measure line is ignored.
                                case "TabDistance1": DTFlängenParameter(stringArray, trace, kabelDaten, 0); break;
                                case "TabDistance2": DTFlängenParameter(stringArray, trace, kabelDaten, 1); break;
                                case "TabDistance3": DTFlängenParameter(stringArray, trace, kabelDaten, 2); break;
                                case "TabDistance4": DTFlängenParameter(stringArray, trace, kabelDaten, 3); break;
                                case "TabDistance5": DTFlängenParameter(stringArray, trace, kabelDaten, 4); break;
                                case "TabDistance6": DTFlängenParameter(stringArray, trace, kabelDaten, 5); break;

                                case "DateTimeISO": ParseDatumZeit(stringArray, trace); break;
                                case "DateTime": ParseDatumZeit(stringArray, trace); break;

                                case "TabActive": tabActive = int.Parse(stringArray[1], m_cultureCalvitro); break;

                                case "ModelName": trace.Gerät = stringArray[1]; break;
                                case "SerialNumber": trace.SerialNumber = stringArray[1]; break;

                                case "TraceLength": m_anzahlPoints = int.Parse(stringArray[1], m_cultureCalvitro); break;

                                // Config and result lines carry app, module, key, type and value
                                // in parts 1 to 5.
                                case "config": KonfigDaten(stringArray, trace, markerIsOnListe); break;
                                case "result": ResultDaten(stringArray, trace, markerPositionListe); break;
                            }
                        }
                    }
                }
                catch
                { }


                // Runs whether the loop ended at the end of the stream, by break or by a caught
                // exception. The active tab's Modus overrides the Measure mode only when it is one
                // of the three strings Messmodus knows.
                trace.CableLoss = kabelDaten[tabActive].CableLoss;
                trace.RelativePropagationVelocy = kabelDaten[tabActive].CableVelocity;
                Messmodus(kabelDaten[tabActive].Modus, trace);


                // Uses the mode as it stands after the tab override.
                if (trace.MeasurementMode.Mode == MeasurementModes.ReturnLoss)
                {
                    trace.StartFrequency = kabelDaten[tabActive].StartFrequenz;
                    trace.StopFrequency = kabelDaten[tabActive].StopFrequenz;
                }


                // Must follow the override because it chooses distances or frequencies by mode.
                StartEndeSetzen(trace, kabelDaten, tabActive);
            }

            // A rejected trace leaves dokument unchanged.
            if (VnaImportHelfer.Helfer.IsTraceFehlerhaft(trace) == true)
                return false;


            // Runs after the points are read, because marker positions are checked against the
            // GammaPoints count.
            MarkerErstellen(trace, markerPositionListe, markerIsOnListe);
            trace.Limits.Add(lim);            
            trace.AusgelesenVon = Main.Application.User.LoginName;
            datensatz.Name = trace.Name;

            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);

            return true;
        }

        /// <summary>
        /// Pairs the i-th position with the i-th on/off value, so markerIsOnListe needs at least as
        /// many entries as there are positions. Markers are named M1, M2 and so on in file order.
        /// </summary>
        private void MarkerErstellen(Trace trace, List<string> markerPositionListe, List<string> markerIsOnListe)
        {
            int markerName = 1;

            for (int index = 0; index < markerPositionListe.Count; index++)
            {
                Marker marker = new Marker("M" + markerName, trace);

                // The position text is parsed with '.' decimals, and WertNachPoint maps it to a
                // point index.
                marker.PositionUnChecked = Umrechnungen.WertNachPoint(trace, double.Parse(markerPositionListe[index], m_cultureCalvitro));

                // An index below 0 or past the last point is set to point 0.
                if (marker.PositionUnChecked < 0 || marker.PositionUnChecked > trace.GammaPoints.Count - 1)
                {
                    marker.PositionUnChecked = 0;
                    marker.IsOn = false;
                }

                // Only the exact value On switches the marker on; any other value leaves it off.
                bool marker_IsOn = false;
                if (markerIsOnListe[index] == "On")
                    marker_IsOn = true;

                marker.IsOn = marker_IsOn;

                trace.Markers.Add(marker);

                markerName += 1;
            }
        }

        /// <summary>
        /// ReturnLoss traces span the active tab's distances; every other mode spans StartFrequency
        /// to StopFrequency.
        /// </summary>
        private void StartEndeSetzen(Trace trace, Kabeldaten[] kabelDaten, int tabActive)
        {
            if (trace.MeasurementMode.Mode == MeasurementModes.ReturnLoss)
            {
                trace.Start = kabelDaten[tabActive].DistanceStart;
                trace.End = kabelDaten[tabActive].DistanceEnde;
            }
            else
            {
                trace.Start = trace.StartFrequency;
                trace.End = trace.StopFrequency;
            }
        }

        /// <summary>
        /// Unknown or empty text leaves MeasurementMode unchanged, so the second call with the
        /// tab's Modus keeps the Measure value when the tab gives none.
        /// </summary>
        private void Messmodus(string modus, Trace trace)
        {
            switch (modus)
            {
                case "DTF Return Loss": trace.MeasurementMode = new MeasurementMode(MeasurementModes.ReturnLoss); break;
                case "Reflection Return Loss": trace.MeasurementMode = new MeasurementMode(MeasurementModes.ReflectionsmessungReturnLoss); break;
                case "1 Port Cable Loss": trace.MeasurementMode = new MeasurementMode(MeasurementModes.OnePortCableLoss); break;
            }
        }

        /// <summary>
        /// Example: "0m-100m" split on 'm' and '-' gives "0", "", "100", "", so parts 0 and 2 are
        /// start and end. Outside ReturnLoss mode the distances keep their zero defaults.
        /// </summary>
        private void DTFlängenParameter(string[] stringArray, Trace trace, Kabeldaten[] kabeldaten, int index)
        {
            if (stringArray.Length < 2) return;

            if (trace.MeasurementMode.Mode == MeasurementModes.ReturnLoss)
            {
                if (stringArray[1] == string.Empty) return;

              char[] charSet1 = new char[] { 'm', '-' };
              string[] laenge = stringArray[1].Split(charSet1);

              kabeldaten[index].DistanceStart = ParseDouble(laenge[0]);
              kabeldaten[index].DistanceEnde = ParseDouble(laenge[2]);
            }
        }

        /// <summary>
        /// Example: "2 MHz - 4 GHz" split on ' ' and '-' gives "2", "MHz", "", "", "4", "GHz".
        /// Parts 0 and 4 are the numbers and parts 1 and 5 the units, and GHz values are multiplied
        /// by 1000. Text with fewer than six parts throws, which ends reading through Importieren's
        /// catch.
        /// </summary>
        private void FrequenzParameter(string[] stringArray, Kabeldaten[] kabeldaten, int index)
        {
            if (stringArray.Length < 2) return;
            if (stringArray[1] == string.Empty) return;

            char[] charSet1 = new char[] { ' ', '-' };
            string[] frequenz = stringArray[1].Split(charSet1);

            kabeldaten[index].StartFrequenz = ParseDouble(frequenz[0]);
            kabeldaten[index].StopFrequenz = ParseDouble(frequenz[4]);

            if (frequenz[5] == "GHz") kabeldaten[index].StopFrequenz *= 1000;
            if (frequenz[1] == "GHz") kabeldaten[index].StartFrequenz *= 1000;
        }

        /// <summary>
        /// A result line needs six parts. The three readers each match a different module and key,
        /// so a single line acts on at most one of them.
        /// </summary>
        private void ResultDaten(string[] stringArray, Trace trace, List<string> markerPositionListe)
        {
            if (stringArray.Length < 6) return;            

            if (stringArray[1] == "cableAntennaAnalyzer_app")
            {
                KalibrierungEinlesen(stringArray, trace);
                MesspunkteEinlesenStarten(stringArray, trace);
                MarkerEinlesen(stringArray, trace, markerPositionListe);
            }
        }

        private void MarkerEinlesen(string[] stringArray, Trace trace, List<string> markerPositionListe)
        {
            if (stringArray[2] == "general1_module")
                if (stringArray[3].Contains("displayFrequencyMarkerRslt") == true)
                {
                    markerPositionListe.Add(stringArray[5]);
                }
        }

        /// <summary>
        /// The else pairs with the innermost if, so Cal changes only on the calibrationStatusRslt01
        /// line, where On or Inter mean calibrated.
        /// </summary>
        private void KalibrierungEinlesen(string[] stringArray, Trace trace)
        {
            if (stringArray[2] == "cableAntennaAnalyzer_reg_module")
                if (stringArray[3] == "calibrationStatusRslt01")
                    if (stringArray[5] == "On" || stringArray[5] == "Inter")
                    {
                        trace.Cal = true;
                    }
                    else
                    {
                        trace.Cal = false;
                    }
        }

        /// <summary>
        /// The value in part 5 is not used; the point values arrive on the following lines.
        /// </summary>
        private void MesspunkteEinlesenStarten(string[] stringArray, Trace trace)
        {
            if (stringArray[2] == "general1_module")
                if (stringArray[3] == "traceDataYRslt01")
                    if (stringArray[4] == "doubleARRAY")
                    {
                        m_messpunkteEinlesen = true;
                    }
        }

        /// <summary>
        /// Only general1_module config lines of this app are passed on, and each reader then checks
        /// its own key.
        /// </summary>
        private void KonfigDaten(string[] stringArray, Trace trace, List<string> markerIsOnListe)
        {
            if (stringArray.Length < 6) return; 

            if(stringArray[1] == "cableAntennaAnalyzer_app")
                if(stringArray[2] == "general1_module")
                {
                    WindowingEinlesen(trace, stringArray);                                       
                    LimitEinlesen(trace, stringArray);
                    MarkerIsOnEinlesen(trace, stringArray, markerIsOnListe);
                }
        }

        /// <summary>
        /// Values are added in file order so that MarkerErstellen can match them by index with the
        /// positions.
        /// </summary>
        private void MarkerIsOnEinlesen(Trace trace, string[] stringArray, List<string> markerIsOnListe)
        {
            if (stringArray[3].Contains("viewMarkerCnfg") == true)
            {
                markerIsOnListe.Add(stringArray[5]);
            }
        }

        /// <summary>
        /// The key is matched as spelled. The else pairs with the inner if, so any value other than
        /// Rectangular, even empty, selects Kaiser.
        /// </summary>
        private void WindowingEinlesen(Trace trace, string[] stringArray)
        {
            if (stringArray[3] == "windowsingCnfg")
                if (stringArray[5] == "Rectangular")
                {
                    trace.DTFWindowingMode = DTFWindowingModes.Rechteck;
                } 
                else
                {
                    trace.DTFWindowingMode = DTFWindowingModes.Kaiser;
                }
        }

        /// <summary>
        /// Creates a flat limit at the value in part 5. Start and End copy trace.Start and
        /// trace.End as they are when this line is read, which is before StartEndeSetzen sets them
        /// at the end of Importieren.
        /// </summary>
        private void LimitEinlesen(Trace trace, string[] stringArray)
        {
            if(stringArray[3] == "valueLimitLineCnfg")
            {
                Limit limit = new Limit("L1", trace);
                double wert = ParseDouble(stringArray[5]);
                limit.StartHeight = wert;
                limit.EndHeight = wert;
                limit.Start = trace.Start;
                limit.End = trace.End;
                trace.Limits.Add(limit);
            }
        }

        /// <summary>
        /// Removes every double quote (0x22), single quote (0x27) and comma (0x2C) from each part,
        /// then trims leading whitespace; the output has as many parts as the input. Since commas
        /// are removed, decimals that reach ParseDouble can only use '.'.
        /// </summary>
        private string[] AnführungszeichenEntfernen(string[] array)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] neueStringArray = new string[array.Length];

            int index = 0;
            foreach (string line in array)
            {
                char[] newChar = line.ToCharArray();
                foreach (char ch in newChar)
                {
                    if (ch != 0x22 && (ch != 0x27 && ch != 0x2C))
                        stringBuilder.Append(ch.ToString());
                }
                neueStringArray[index] = stringBuilder.ToString().TrimStart();
                index += 1;
                stringBuilder.Clear();
            }

            return neueStringArray;
        }

        /// <summary>
        /// The single file extension this importer handles, given without a dot.
        /// </summary>
        public string[] Endungen
        {
            get
            {
                string[] dateiendungen = { "trav" };
                return dateiendungen;
            }
        }

        public string Name
        {
            get
            {
                return "JDSU ONA800 Serie trav";
            }
        }

        public int Priorität
        {
            get
            {
                return 11;
            }
        } 

        /// <summary>
        /// Example: "12.5" becomes "12,5" and parses under de-de as 12.5. Because the TryParse
        /// result is ignored, text that fails to parse yields 0.
        /// </summary>
        public double ParseDouble(string zahl)
        {
            System.Globalization.NumberStyles linecultNumber = NumberStyles.Number;

            zahl = zahl.Replace('.', ',');
            double d;
            double.TryParse(zahl, linecultNumber, m_cultureDe, out d);

            return d;
        }

        /// <summary>
        /// Because Importieren split on ':', a value like "YYYY-MM-DDTHH:MM:SS" arrives as part 1
        /// "YYYY-MM-DDTHH", part 2 holding the minutes and part 3 starting with the seconds.
        /// Offsets 0, 5, 8 and 11 in part 1 give year, month, day and hour. Any parse or range
        /// failure is swallowed and Zeit stays unchanged.
        /// </summary>
        private void ParseDatumZeit(string[] datum, Trace trace)
        {
            try
            {
                int jahr = int.Parse(datum[1].Substring(0, 4), m_cultureCalvitro);
                int monat = int.Parse(datum[1].Substring(5, 2), m_cultureCalvitro);
                int tag = int.Parse(datum[1].Substring(8, 2), m_cultureCalvitro);
                int stunde = int.Parse(datum[1].Substring(11, 2), m_cultureCalvitro);
                int minute = int.Parse(datum[2], m_cultureCalvitro);
                int sekunde = int.Parse(datum[3].Substring(0, 2), m_cultureCalvitro);

                trace.Zeit = new DateTime(jahr, monat, tag, stunde, minute, sekunde);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Settings of one tab. Importieren keeps six of them and applies only the active one, so an
    /// omitted value reaches the trace as empty Modus or zero.
    /// </summary>
    internal class Kabeldaten
    {
        private string m_modus = string.Empty;
        private double m_distanceEnde = 0;
        private double m_distanceStart = 0;
        private double m_cableLoss = 0;
        private double m_cableVelocity = 0;
        private double m_startFrequenz = 0;
        private double m_stopFrequenz = 0;

        public Kabeldaten()
        {
        }

        public string Modus
        {
            get { return m_modus; }
            set { m_modus = value; }
        }

        public double DistanceEnde
        {
            get { return m_distanceEnde; }
            set { m_distanceEnde = value; }
        }

        public double DistanceStart
        {
            get { return m_distanceStart; }
            set { m_distanceStart = value; }
        }

        public double CableLoss

        {
            get { return m_cableLoss; }
            set { m_cableLoss = value; }
        }

        public double CableVelocity
        {
            get { return m_cableVelocity; }
            set { m_cableVelocity = value; }
        }

        public double StartFrequenz
        {
            get { return m_startFrequenz; }
            set { m_startFrequenz = value; }
        }

        public double StopFrequenz
        {
            get { return m_stopFrequenz; }
            set { m_stopFrequenz = value; }
        }
    }
}
