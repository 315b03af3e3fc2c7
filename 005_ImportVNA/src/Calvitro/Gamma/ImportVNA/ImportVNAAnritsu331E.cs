/*
 * Reads a KEY=VALUE text file line by line into one new Trace inside one new Datensatz. Both are
 * added to the Dokument only if Helfer.IsTraceFehlerhaft accepts the trace. Every line is trimmed
 * and upper-cased, and lines not of the KEY=VALUE form are skipped. Each remaining key either sets
 * a trace property, appends a point, or passes marker and limit state, kept across lines, to
 * Helfer. FILE_MODE sets the measurement mode and the scale-key prefix, so it must come before the
 * scale, start and stop keys that depend on it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Calvitro.Gamma.Math2D;
using VnaImportHelfer;

namespace Calvitro.Gamma.ImportVNA
{
    /// <summary>
    /// Reads a .vna file of the S331E, S332E, S362E and MW82119B series: one FILE_MODE, one trace in
    /// one data set. Keys as in the other two readers; markers and limits through VnaImportHelfer.
    /// P_ lines are split at TAB: fields 2/4 hold S11 real/imaginary, fields 10/12 the distance values.
    /// </summary>
    internal class ImportVNAAnritsu331E
    {
        /// <summary>
        /// A fixed culture for the P_ values, so points parse the same whatever the thread's
        /// culture is; the other keys go through HilfsMethoden.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");

        public bool Importieren(string datei, Dokument dokument, string name)
        {
            Datensatz datensatz = new Datensatz(dokument);
            Trace trace = new Trace(datensatz);
            trace.Name = name;
            List<Trace> traceListe = new List<Trace> { trace };
            // marker, markerDict, markerTrace, lastRefMarker and markerFlag carry marker state
            // from one MKR_ line to the next through the ref parameters of Helfer.MarkerEinlesen.
            Dictionary<string, Marker> markerDict = new Dictionary<string, Marker>();
            Marker marker = null;
            Marker lastRefMarker = null;
            int markerTrace = 0;
            int markerFlag = 0;
            // limitOn and lastPosValue carry limit state between LIMIT_ lines in the same way.
            bool limitOn = false;
            Vektor2D lastPosValue = null;
            // Set by RESOLUTION or UI_DATA_POINTS, whichever is read later, and handed to
            // LimitEinlesen; limit lines read before either key see 0.
            int anzahlPunkte = 0;
            // Prefix of the scale keys of the file's mode, e.g. RL_MAG_ for FILE_MODE=RL.
            string skala = string.Empty;

            using (StreamReader reader = new StreamReader(datei))
            {
                while (!reader.EndOfStream)
                {
                    // Upper-casing makes the keys case-insensitive but also upper-cases every
                    // stored value, such as SN and APP_VER.
                    string line = reader.ReadLine().Trim().ToUpper();
                    // Section lines such as <APP_SETUP>, lines starting with '#', and "Data Flag =
                    // 80", whose key contains spaces, fail this pattern and are skipped.
                    Match match = Regex.Match(line, @"^([0-9A-Z_]+)=(.+)$");
                    if (!match.Success)
                    {
                        continue;
                    }
                    string befehl = match.Groups[1].Value;
                    string wert = match.Groups[2].Value.Trim();

                    // Compared with the prefix from FILE_MODE: after FILE_MODE=RL, the key
                    // RL_MAG_TOP matches. Scale keys read before FILE_MODE are compared against an
                    // empty prefix and are not picked up.
                    if (befehl == skala + "TOP")
                    {
                        trace.ScaleTop = SkalenWert(skala, wert);
                    }
                    if (befehl == skala + "BOTTOM")
                    {
                        trace.ScaleBottom = SkalenWert(skala, wert);
                    }
                    switch (befehl)
                    {
                        case "FILE_MODE":
                            skala = MessModus(trace, wert);
                            break;
                        case "MODEL":
                            Helfer.GeräteTyp(trace, wert);
                            break;
                        case "SN":
                            trace.SerialNumber = wert;
                            break;
                        case "DATE":
                            Helfer.DatumUhrzeit(trace, wert);
                            break;
                        case "APP_VER":
                            trace.SoftwareVersion = wert;
                            break;
                        case "FREQ_START":
                            trace.StartFrequency = HilfsMethoden.GetDouble(wert);
                            // The mode set at the time this line is read decides: in frequency
                            // modes the frequency also becomes Start, otherwise Start is left to
                            // DIST_START.
                            if (trace.MeasurementMode.IsFrequency)
                            {
                                trace.Start = trace.StartFrequency;
                            }
                            break;
                        case "FREQ_STOP":
                            trace.StopFrequency = HilfsMethoden.GetDouble(wert);
                            if (trace.MeasurementMode.IsFrequency)
                            {
                                trace.End = trace.StopFrequency;
                            }
                            break;
                        case "DIST_START":
                            if (!trace.MeasurementMode.IsFrequency)
                            {
                                // Divided by 1000: DIST_START=12500 gives Start 12.5, which
                                // reverses the factor used by the DTF export.
                                trace.Start = HilfsMethoden.GetDouble(wert) / 1000;
                            }
                            break;
                        case "DIST_STOP":
                            if (!trace.MeasurementMode.IsFrequency)
                            {
                                trace.End = HilfsMethoden.GetDouble(wert) / 1000;
                            }
                            break;
                        case "CAL_STATUS":
                            trace.Cal = HilfsMethoden.GetBool(wert);
                            break;
                        case "BIAS_TEE_CURRENT":
                            trace.BiasTee = HilfsMethoden.GetBool(wert);
                            break;
                        case "CW_STATUS":
                            trace.CWmode = HilfsMethoden.GetBool(wert);
                            break;
                        case "OUTPUT_POWER":
                            // Any value GetBool reads as true maps to 0; anything else maps to
                            // -30.
                            trace.OutputPower = HilfsMethoden.GetBool(wert) ? 0 : -30;
                            break;
                        case "PROP_VEL":
                            // PROP_VEL and CABLE_LOSS are stored in thousandths: PROP_VEL=850
                            // gives 0.85.
                            trace.RelativePropagationVelocy = HilfsMethoden.GetDouble(wert) / 1000;
                            break;
                        case "CABLE_LOSS":
                            trace.CableLoss = HilfsMethoden.GetDouble(wert) / 1000;
                            break;
                        case "WINDOWING":
                            Windowing(HilfsMethoden.GetInt(wert), trace);
                            break;
                        case "RESOLUTION":
                        case "UI_DATA_POINTS":
                            anzahlPunkte = HilfsMethoden.GetInt(wert);
                            break;
                        default:
                            // Points are appended in file order; the number in the P_ key is not
                            // used to place them.
                            if (befehl.StartsWith("P_"))
                            {
                                PunktEinlesen(line, trace);
                            }
                            else if (befehl.StartsWith("MKR_"))
                            {
                                Helfer.MarkerEinlesen(ref traceListe, ref marker, trace, wert, ref markerDict, ref markerTrace, befehl, ref lastRefMarker, ref markerFlag);
                            }
                            else if (befehl.StartsWith("LIMIT_"))
                            {
                                Helfer.LimitEinlesen(wert, befehl, ref limitOn, ref lastPosValue, trace, anzahlPunkte);
                            }
                            break;
                    }
                }
            }
            // The last marker is stored only here, as MarkerEinlesen stores a marker when the next one starts.
            if (marker != null && marker.IsOn)
            {
                // traceListe holds only this trace, so any markerTrace other than 0 would index
                // past the list.
                traceListe[markerTrace].Markers.Add(marker);
            }
            // For a faulty trace nothing is added to the document, and the parsed data set and
            // trace are dropped.
            if (Helfer.IsTraceFehlerhaft(trace))
            {
                return false;
            }

            trace.AusgelesenVon = Main.Application.User.LoginName;
            datensatz.Name = trace.Name;
            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);
            return true;
        }

        /// <summary>
        /// The modes as Import chooses them by FILE_MODE; returns the prefix of the mode's scale keys.
        /// </summary>
        private static string MessModus(Trace trace, string fileMode)
        {
            // A FILE_MODE outside these five leaves MeasurementMode as it was and returns an empty
            // prefix, so only keys named exactly TOP or BOTTOM would then set the scale.
            switch (fileMode)
            {
                case "CL":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.ScalarLoss);
                    return "CL_MAG_";
                case "RL":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.Reflection);
                    return "RL_MAG_";
                case "DTF-RL":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.DTF_RL);
                    return "RL_DIST_";
                case "DTF-SWR":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.DTF_VSWR);
                    return "SWR_DIST_";
                case "SWR":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.VSWR);
                    return "SWR_MAG_";
            }
            return string.Empty;
        }

        /// <summary>
        /// dB scales are stored as positive numbers and negated, SWR scales in thousandths.
        /// </summary>
        private static double SkalenWert(string skala, string wert)
        {
            // With prefix RL_MAG_, the value 20 becomes -20; with SWR_DIST_, the value 1500
            // becomes 1.5.
            if (skala.StartsWith("SWR_"))
            {
                return HilfsMethoden.GetDouble(wert) / 1000;
            }
            return -HilfsMethoden.GetDouble(wert);
        }

        private static void PunktEinlesen(string line, Trace trace)
        {
            // The field count is not checked: a P_ line with too few tab-separated fields throws
            // IndexOutOfRangeException, which nothing in Importieren catches.
            string[] felder = line.Split('\t');
            if (trace.MeasurementMode.IsFrequency)
            {
                trace.GammaPoints.Add(Umrechnungen.RealImaginärNachGamma(double.Parse(felder[2], m_cultureCalvitro), double.Parse(felder[4], m_cultureCalvitro)));
            }
            else
            {
                trace.GammaPoints.Add(Umrechnungen.RealImaginärNachGamma(double.Parse(felder[10], m_cultureCalvitro), double.Parse(felder[12], m_cultureCalvitro)));
            }
        }

        private static void Windowing(int wert, Trace trace)
        {
            // Codes 0 to 3 select the four window types; any other code leaves DTFWindowingMode
            // unchanged.
            switch (wert)
            {
                case 0:
                    trace.DTFWindowingMode = DTFWindowingModes.Square;
                    break;
                case 1:
                    trace.DTFWindowingMode = DTFWindowingModes.Trapezoid;
                    break;
                case 2:
                    trace.DTFWindowingMode = DTFWindowingModes.Hamming;
                    break;
                case 3:
                    trace.DTFWindowingMode = DTFWindowingModes.Hanning;
                    break;
            }
        }
    }
}
