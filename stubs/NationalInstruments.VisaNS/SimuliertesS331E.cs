// Part of the NI-VISA stand-in: a simulated Anritsu S331E Site Master on the USB bus. It keeps the instrument's
// state (mode, start/stop, resolution, measurement, distance settings, scale, markers, limit lines, calibration,
// saved setups) and answers the SCPI commands 019 sends from that state; traces are computed from a
// Kabelmodell. Answers are returned without line end. Queries it does not know stay unanswered (VISA timeout);
// commands it does not know go to the error queue (:SYSTem:ERRor?).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace NationalInstruments.VisaNS.Simulation
{
    /// <summary>
    /// The instruments on the simulated VISA bus. ResourceManager finds and opens these.
    /// </summary>
    public static class SimulierterBus
    {
        public static readonly List<SimuliertesS331E> Geräte = new List<SimuliertesS331E> { new SimuliertesS331E("1234567") };

        public static SimuliertesS331E S331E => Geräte[0];
    }

    public class SimuliertesS331E
    {
        private const int VnaModus = 1;
        private const int TmModus = 3;
        private const double FMin = 2e6;
        private const double FMax = 4e9;
        private static readonly CultureInfo m_inv = CultureInfo.InvariantCulture;
        private static readonly string[] m_mnemonics =
        {
            "CALCulate", "TRANsform", "DISTance", "UNIT", "WINDow", "CABLoss", "PVELocity", "STARt", "STOP", "SOURce",
            "POWer", "SWEep", "RFIMmunity", "RESolution", "BASe", "VOLume", "INITiate", "CONTinuous", "HOLD", "INSTrument",
            "NSELect", "CATalog", "FULL", "FREQuency", "CONFigure", "MEASure", "RLFReq", "RLDTf", "FORMat", "CORRection",
            "COLLect", "INITialize", "OPEN", "SHORt", "LOAD", "STATus", "STATe", "MMEMory", "MSIS", "STORe", "DELete",
            "DIRectory", "CHAnge", "TREE", "FILe", "EXISt", "DISPlay", "TRACe", "Y", "TOP", "BOTTom", "PDIVision", "SCALe",
            "RLEVel", "MARKer", "AOFF", "X", "DELTa", "LIMit", "CLEar", "POINt", "ADD", "VALue", "OPERation", "PREamble",
            "CALibration", "SYSTem", "PRESet", "ERRor"
        };

        private readonly object m_sperre = new object();
        private readonly Queue<string> m_fehler = new Queue<string>();
        private readonly Dictionary<string, Zustand> m_setups = new Dictionary<string, Zustand>(StringComparer.OrdinalIgnoreCase);
        private readonly Stopwatch m_uhr = Stopwatch.StartNew();
        private string m_ausgabe = "";
        private bool m_angeschlossen = true;
        private int m_modus = VnaModus;
        private Zustand m_z = new Zustand();
        private double m_sweepStart = -1;
        private readonly Dictionary<string, double> m_kalSchritte = new Dictionary<string, double>();
        private bool m_kalÜbernommen;
        private string m_verzeichnis = "/";
        private bool m_continuous = true;
        private bool m_hold;

        public SimuliertesS331E(string seriennummer)
        {
            Seriennummer = seriennummer;
        }

        public string Seriennummer { get; }

        public string Ressourcenname => "USB0::0x0B5B::0xFFF9::" + Seriennummer + "_150_11::INSTR";

        public Kabelmodell Kabel { get; } = new Kabelmodell();

        /// <summary>What is connected to the port: the cable, or (for the transmission normalisation) a through line.</summary>
        public Messobjekt Messobjekt { get; set; } = Messobjekt.Kabel;

        /// <summary>Plugged in. A session opened before the instrument went away stays dead.</summary>
        public bool Angeschlossen
        {
            get => m_angeschlossen;
            set
            {
                if (value && !m_angeschlossen)
                {
                    Verbindung++;
                }
                m_angeschlossen = value;
            }
        }

        /// <summary>False: the instrument stays on the bus but every transfer times out.</summary>
        public bool Antwortet { get; set; } = true;

        internal long Verbindung { get; private set; }

        public int Modusnummer => m_modus;
        public double StartHz => m_z.StartHz;
        public double StopHz => m_z.StopHz;
        public int Punkte => m_z.Punkte;
        public string Messung => m_z.Messung;
        public double DistanzStart => m_z.DistanzStart;
        public double DistanzStop => m_z.DistanzStop;
        public double Ausbreitungsgeschwindigkeit => m_z.Ausbreitung;
        public double Kabeldämpfung => m_z.Kabeldämpfung;
        public bool Kalibriert
        {
            get
            {
                lock (m_sperre)
                {
                    KalibrierungÜbernehmen();
                    return KalibrierungGültig(m_z);
                }
            }
        }
        public IEnumerable<string> Setups => m_setups.Keys.ToList();

        private static bool KalibrierungGültig(Zustand z)
        {
            return z.KalStartHz.HasValue && z.KalStartHz == z.StartHz && z.KalStopHz == z.StopHz && z.KalPunkte == z.Punkte;
        }

        internal void Empfangen(string nachricht)
        {
            lock (m_sperre)
            {
                KalibrierungÜbernehmen();
                m_ausgabe = "";
                string text = nachricht.Trim();
                int trenner = text.IndexOfAny(new[] { ' ', '\t' });
                string kopf = trenner < 0 ? text : text.Substring(0, trenner);
                string parameter = trenner < 0 ? "" : text.Substring(trenner + 1).Trim();
                bool frage = kopf.EndsWith("?");
                if (frage)
                {
                    kopf = kopf.Substring(0, kopf.Length - 1);
                }
                List<int> suffixe = new List<int>();
                string pfad = Normalisieren(kopf, suffixe);
                string antwort = pfad == null ? null : Ausführen(pfad, suffixe, parameter, frage);
                if (frage)
                {
                    if (antwort != null)
                    {
                        m_ausgabe = antwort;
                    }
                    else
                    {
                        m_fehler.Enqueue("-113,\"Undefined header\"");
                    }
                }
                else if (antwort == null)
                {
                    m_fehler.Enqueue("-113,\"Undefined header\"");
                }
            }
        }

        internal string Senden(int anzahl = int.MaxValue)
        {
            lock (m_sperre)
            {
                if (m_ausgabe.Length == 0)
                {
                    return null;
                }
                string teil = m_ausgabe.Length > anzahl ? m_ausgabe.Substring(0, anzahl) : m_ausgabe;
                m_ausgabe = m_ausgabe.Substring(teil.Length);
                return teil;
            }
        }

        internal void Löschen()
        {
            lock (m_sperre)
            {
                m_ausgabe = "";
            }
        }

        /// <summary>
        /// SCPI header to its short form, e.g. ":CALCulate:MARKer2:X" to "CALC:MARK:X" with suffix 2; null if a
        /// node is unknown.
        /// </summary>
        private static string Normalisieren(string kopf, List<int> suffixe)
        {
            if (kopf.StartsWith("*"))
            {
                return kopf.ToUpperInvariant();
            }
            List<string> teile = new List<string>();
            foreach (string knoten in kopf.TrimStart(':').Split(':'))
            {
                string name = knoten.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                if (name.Length < knoten.Length)
                {
                    suffixe.Add(int.Parse(knoten.Substring(name.Length), m_inv));
                }
                string kurz = null;
                foreach (string m in m_mnemonics)
                {
                    string kurzform = new string(m.TakeWhile(char.IsUpper).ToArray());
                    if (string.Equals(name, kurzform, StringComparison.OrdinalIgnoreCase) || string.Equals(name, m, StringComparison.OrdinalIgnoreCase))
                    {
                        kurz = kurzform;
                        break;
                    }
                }
                if (kurz == null)
                {
                    return null;
                }
                teile.Add(kurz);
            }
            return string.Join(":", teile);
        }

        private static double Zahl(string parameter)
        {
            string[] teile = parameter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double wert = double.Parse(teile[0], NumberStyles.Float, m_inv);
            if (teile.Length > 1)
            {
                switch (teile[1].ToUpperInvariant())
                {
                    case "KHZ": wert *= 1e3; break;
                    case "MHZ": wert *= 1e6; break;
                    case "GHZ": wert *= 1e9; break;
                }
            }
            return wert;
        }

        private static bool Ein(string parameter)
        {
            string p = parameter.Trim().ToUpperInvariant();
            return p == "ON" || p == "1";
        }

        private static string Text(double wert)
        {
            return wert.ToString("R", m_inv);
        }

        private static string Name(string parameter)
        {
            string name = parameter.Split(',').Last().Trim().Trim('"').Trim();
            return name.EndsWith(".stp", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }

        private string Ausführen(string pfad, List<int> suffixe, string parameter, bool frage)
        {
            int n = suffixe.Count > 0 ? suffixe[suffixe.Count - 1] : 1;
            switch (pfad + (frage ? "?" : ""))
            {
                case "*IDN?":
                    // The firmware field of this identification answer is fixed text here, whereas
                    // a real instrument reports the firmware it actually runs.
                    return "Anritsu,S331E," + Seriennummer + ",1.62";
                case "*RST":
                case "SYST:PRES":
                    Voreinstellen();
                    return "";
                case "SYST:ERR?":
                    return m_fehler.Count > 0 ? m_fehler.Dequeue() : "0,\"No error\"";
                case "INST:CAT:FULL?":
                    return "\"VNA\"" + VnaModus + ",\"SPA\"2,\"TM\"" + TmModus;
                case "INST:NSEL":
                    int modus = (int)Zahl(parameter);
                    if (modus == VnaModus || modus == TmModus || modus == 2)
                    {
                        m_modus = modus;
                    }
                    return "";
                case "INST:NSEL?":
                    return m_modus.ToString(m_inv);
                case "FREQ:STAR":
                    m_z.StartHz = Math.Max(FMin, Math.Min(FMax, Zahl(parameter)));
                    return "";
                case "FREQ:STAR?":
                    return Text(m_z.StartHz);
                case "FREQ:STOP":
                    m_z.StopHz = Math.Max(FMin, Math.Min(FMax, Zahl(parameter)));
                    return "";
                case "FREQ:STOP?":
                    return Text(m_z.StopHz);
                case "SWE:RES":
                    m_z.Punkte = Math.Max(2, Math.Min(2204, (int)Zahl(parameter)));
                    return "";
                case "SWE:RES?":
                    return m_z.Punkte.ToString(m_inv);
                case "SWE:RFIM":
                case "SOUR:POW":
                case "BAS:VOL":
                case "FORM":
                case "MMEM:MSIS":
                case "CALC:TRAN:DIST:UNIT":
                case "CALC:TRAN:DIST:WIND":
                case "DISP:WIND:TRAC:Y:PDIV":
                case "DISP:WIND:TRAC:Y:SCAL:RLEV":
                    m_z.Einstellungen[pfad] = parameter;
                    return "";
                case "DISP:WIND:TRAC:Y:PDIV?":
                case "DISP:WIND:TRAC:Y:SCAL:RLEV?":
                    return m_z.Einstellungen.TryGetValue(pfad, out string eingestellt) ? eingestellt : "10";
                case "INIT:CONT":
                    m_continuous = Ein(parameter);
                    return "";
                case "INIT:HOLD":
                    m_hold = Ein(parameter);
                    return "";
                case "INIT":
                    m_sweepStart = m_uhr.Elapsed.TotalMilliseconds;
                    return "";
                case "STAT:OPER?":
                    // Bit 8: sweep complete. A sweep takes 0.2 ms per point.
                    return m_sweepStart >= 0 && m_uhr.Elapsed.TotalMilliseconds - m_sweepStart >= m_z.Punkte * 0.2 ? "256" : "0";
                case "CONF:MEAS:RLFR":
                    m_z.Messung = "RLFR";
                    return "";
                case "CONF:MEAS:RLDT":
                    m_z.Messung = "RLDT";
                    return "";
                case "CALC:TRAN:DIST:CABL":
                    m_z.Kabeldämpfung = Zahl(parameter);
                    return "";
                case "CALC:TRAN:DIST:PVEL":
                    m_z.Ausbreitung = Zahl(parameter);
                    return "";
                case "CALC:TRAN:DIST:STAR":
                    m_z.DistanzStart = Zahl(parameter);
                    return "";
                case "CALC:TRAN:DIST:STOP":
                    m_z.DistanzStop = Zahl(parameter);
                    return "";
                case "DISP:WIND:TRAC:Y:TOP":
                    m_z.Oben[m_z.Messung] = Zahl(parameter);
                    return "";
                case "DISP:WIND:TRAC:Y:BOTT":
                    m_z.Unten[m_z.Messung] = Zahl(parameter);
                    return "";
                case "DISP:WIND:TRAC:Y:TOP?":
                    return Text(m_z.Oben[m_z.Messung]);
                case "DISP:WIND:TRAC:Y:BOTT?":
                    return Text(m_z.Unten[m_z.Messung]);
                case "CORR:COLL:INIT":
                    m_kalSchritte.Clear();
                    m_kalÜbernommen = false;
                    m_kalSchritte["INIT"] = m_uhr.Elapsed.TotalMilliseconds;
                    return "";
                case "CORR:COLL:OPEN":
                case "CORR:COLL:SHOR":
                case "CORR:COLL:LOAD":
                    if (m_kalSchritte.ContainsKey("INIT"))
                    {
                        m_kalSchritte[pfad.Substring(10)] = m_uhr.Elapsed.TotalMilliseconds;
                    }
                    return "";
                case "CORR:COLL:STAT?":
                    return KalSchritt(Normalisieren(parameter, new List<int>()) ?? parameter.ToUpperInvariant());
                case "CAL:STAT?":
                    return KalibrierungGültig(m_z) ? "1" : "0";
                case "TRAC?":
                    return Messkurve();
                case "TRAC:PRE?":
                    return Präambel();
                case "CALC:MARK:AOFF":
                    foreach (Marker marker in m_z.Marker)
                    {
                        marker.An = false;
                    }
                    return "";
                case "CALC:MARK:X":
                    m_z.Marker[Markernummer(n)].X = Zahl(parameter);
                    m_z.Marker[Markernummer(n)].An = true;
                    return "";
                case "CALC:MARK:X?":
                    return Text(m_z.Marker[Markernummer(n)].X);
                case "CALC:MARK:STAT":
                    m_z.Marker[Markernummer(n)].An = Ein(parameter);
                    return "";
                case "CALC:MARK:STAT?":
                    return m_z.Marker[Markernummer(n)].An ? "1" : "0";
                case "CALC:MARK:DELT":
                    m_z.Marker[Markernummer(n)].Delta = Ein(parameter);
                    return "";
                case "CALC:MARK:DELT?":
                    return m_z.Marker[Markernummer(n)].Delta ? "1" : "0";
                case "CALC:MARK:DELT:X?":
                    return Text(m_z.Marker[Markernummer(n)].X - m_z.Marker[0].X);
                case "CALC:LIM":
                    m_z.LimitAn = Ein(parameter);
                    return "";
                case "CALC:LIM?":
                    return m_z.LimitAn ? "1" : "0";
                case "CALC:LIM:CLE":
                    m_z.Limitpunkte.Clear();
                    m_z.AktiverPunkt = -1;
                    return "";
                case "CALC:LIM:POIN:ADD":
                    double[] vorlage = m_z.AktiverPunkt >= 0 ? m_z.Limitpunkte[m_z.AktiverPunkt] : new[] { m_z.Messung == "RLDT" ? m_z.DistanzStart : m_z.StartHz, 0.0 };
                    m_z.AktiverPunkt++;
                    m_z.Limitpunkte.Insert(m_z.AktiverPunkt, new[] { vorlage[0], vorlage[1] });
                    return "";
                case "CALC:LIM:POIN?":
                    return m_z.Limitpunkte.Count.ToString(m_inv);
                case "CALC:LIM:POIN:FREQ":
                case "CALC:LIM:POIN:VAL":
                    if (m_z.AktiverPunkt < 0)
                    {
                        return null;
                    }
                    m_z.Limitpunkte[m_z.AktiverPunkt][pfad.EndsWith("FREQ") ? 0 : 1] = Zahl(parameter);
                    return "";
                case "CALC:LIM:POIN:FREQ?":
                case "CALC:LIM:POIN:VAL?":
                    return m_z.AktiverPunkt < 0 ? "0" : Text(m_z.Limitpunkte[m_z.AktiverPunkt][pfad.EndsWith("FREQ") ? 0 : 1]);
                case "MMEM:STOR:STAT":
                    m_setups[Name(parameter)] = m_z.Kopie();
                    return "";
                case "MMEM:LOAD:STAT":
                    if (m_setups.TryGetValue(Name(parameter), out Zustand setup))
                    {
                        m_z = setup.Kopie();
                        return "";
                    }
                    m_fehler.Enqueue("-256,\"File name not found\"");
                    return "";
                case "MMEM:DEL":
                    m_setups.Remove(Name(parameter));
                    return "";
                case "BAS:FIL:EXIS?":
                    return "1";
                case "BAS:DIR:CHA":
                    m_verzeichnis = parameter.Trim().Trim('"').Trim();
                    return "";
                case "BAS:DIR:TREE":
                    StringBuilder liste = new StringBuilder("+- " + m_verzeichnis + "\r\n");
                    if (m_verzeichnis.TrimEnd('/') == "/card0/usr")
                    {
                        foreach (string name in m_setups.Keys)
                        {
                            liste.Append((name + ".stp").PadRight(24) + "4096\r\n");
                        }
                    }
                    m_ausgabe = liste.ToString();
                    return "";
            }
            return null;
        }

        private static int Markernummer(int n)
        {
            return Math.Max(1, Math.Min(6, n)) - 1;
        }

        /// <summary>
        /// Each step of the calibration takes 300 ms; "1" once it is done.
        /// </summary>
        private string KalSchritt(string schritt)
        {
            return SchrittFertig(schritt) ? "1" : "0";
        }

        private bool SchrittFertig(string schritt)
        {
            return m_kalSchritte.TryGetValue(schritt, out double beginn) && m_uhr.Elapsed.TotalMilliseconds - beginn >= 300;
        }

        /// <summary>
        /// Open, short and load measured: the calibration holds for the present start, stop and resolution.
        /// </summary>
        private void KalibrierungÜbernehmen()
        {
            if (!m_kalÜbernommen && SchrittFertig("OPEN") && SchrittFertig("SHOR") && SchrittFertig("LOAD"))
            {
                m_kalÜbernommen = true;
                m_z.KalStartHz = m_z.StartHz;
                m_z.KalStopHz = m_z.StopHz;
                m_z.KalPunkte = m_z.Punkte;
            }
        }

        private void Voreinstellen()
        {
            m_z = new Zustand();
            m_kalSchritte.Clear();
            m_kalÜbernommen = false;
            m_continuous = true;
            m_hold = false;
            m_sweepStart = -1;
        }

        /// <summary>
        /// Γ at the port as measured: corrected while the calibration holds for the sweep, else with the raw error
        /// terms of the port (directivity, source match, tracking).
        /// </summary>
        private Complex[] Frequenzpunkte()
        {
            Complex[] punkte = new Complex[m_z.Punkte];
            bool kalibriert = KalibrierungGültig(m_z);
            for (int k = 0; k < punkte.Length; k++)
            {
                double f = m_z.StartHz + k * (m_z.StopHz - m_z.StartHz) / (punkte.Length - 1);
                Complex gamma = Messobjekt == Messobjekt.Kabel ? Kabel.Reflexion(f) : Complex.Zero;
                if (!kalibriert)
                {
                    Complex e00 = 0.08 * Complex.Exp(new Complex(0, -2 * Math.PI * f * 0.2e-9));
                    Complex e11 = new Complex(0.1, 0.05);
                    Complex e10e01 = 0.85 * Complex.Exp(new Complex(0, -2 * Math.PI * f * 1.0e-9));
                    gamma = e00 + e10e01 * gamma / (1 - e11 * gamma);
                }
                punkte[k] = gamma;
            }
            return punkte;
        }

        /// <summary>
        /// :TRAC? as ASCII: an IEEE block header "#nLLL" directly followed by comma separated values. VNA: per point
        /// the imaginary and real part of Γ times 1e6; TM: |S21| in dB per point.
        /// </summary>
        private string Messkurve()
        {
            List<string> werte = new List<string>();
            if (m_modus == TmModus)
            {
                for (int k = 0; k < m_z.Punkte; k++)
                {
                    double f = m_z.StartHz + k * (m_z.StopHz - m_z.StartHz) / (m_z.Punkte - 1);
                    double db = (Messobjekt == Messobjekt.Kabel ? Kabel.TransmissionDb(f) : 0.0) - 1.5 - 0.5 * f / 1e9;
                    werte.Add(db.ToString("0.000", m_inv));
                }
            }
            else
            {
                Complex[] punkte = Frequenzpunkte();
                if (m_z.Messung == "RLDT")
                {
                    punkte = Kabelmodell.Distanzbereich(punkte, m_z.StartHz, m_z.StopHz, m_z.DistanzStart, m_z.DistanzStop, m_z.Punkte, m_z.Ausbreitung, m_z.Kabeldämpfung);
                }
                foreach (Complex punkt in punkte)
                {
                    werte.Add(Math.Round(punkt.Imaginary * 1e6).ToString("0", m_inv));
                    werte.Add(Math.Round(punkt.Real * 1e6).ToString("0", m_inv));
                }
            }
            string daten = string.Join(",", werte);
            string länge = daten.Length.ToString(m_inv);
            return "#" + länge.Length.ToString(m_inv) + länge + daten;
        }

        /// <summary>
        /// :TRAC:PRE? as "NAME=value unit" fields: frequencies in MHz, distances in mm, velocity factor and cable loss
        /// in thousandths, scale as set; from field 433 on the limit line points (x in mHz or mm, level as -mdB).
        /// </summary>
        private string Präambel()
        {
            int anzahl = 433 + Math.Max(2, m_z.Limitpunkte.Count);
            string[] felder = new string[anzahl];
            for (int i = 0; i < anzahl; i++)
            {
                felder[i] = "PARAM_" + i.ToString(m_inv) + "=0";
            }
            felder[0] = "SERIAL_NUMBER=" + Seriennummer;
            felder[1] = "RESOLUTION=" + m_z.Punkte.ToString(m_inv);
            felder[2] = "MEASUREMENT=" + m_z.Messung;
            felder[3] = "CAL_STATE=" + (KalibrierungGültig(m_z) ? "1" : "0");
            felder[22] = "START_FREQ=" + Text(m_z.StartHz / 1e6) + " MHz";
            felder[23] = "STOP_FREQ=" + Text(m_z.StopHz / 1e6) + " MHz";
            felder[24] = "DIST_START=" + Text(m_z.DistanzStart * 1000) + " mm";
            felder[25] = "DIST_STOP=" + Text(m_z.DistanzStop * 1000) + " mm";
            felder[26] = "DTF_TOP=" + Text(m_z.Oben["RLDT"]) + " dB";
            felder[27] = "DTF_BOTTOM=" + Text(m_z.Unten["RLDT"]) + " dB";
            felder[30] = "RL_TOP=" + Text(m_z.Oben["RLFR"]) + " dB";
            felder[31] = "RL_BOTTOM=" + Text(m_z.Unten["RLFR"]) + " dB";
            felder[57] = "PROP_VEL=" + Text(Math.Round(m_z.Ausbreitung * 1000, 6)) + " E-3";
            felder[58] = "CABLE_LOSS=" + Text(Math.Round(m_z.Kabeldämpfung * 1000, 6)) + " mdB/m";
            for (int i = 0; i < m_z.Limitpunkte.Count; i++)
            {
                felder[433 + i] = "LIMIT_POINT_" + (i + 1).ToString(m_inv) + "=" + Text(Math.Round(m_z.Limitpunkte[i][0] * 1000, 3)) + " " + Text(Math.Round(-m_z.Limitpunkte[i][1] * 1000, 3));
            }
            if (m_z.Limitpunkte.Count == 0)
            {
                felder[433] = "LIMIT_POINT_1=0 0";
                felder[434] = "LIMIT_POINT_2=0 0";
            }
            return string.Join(",", felder);
        }

        private class Marker
        {
            public double X;
            public bool An;
            public bool Delta;
        }

        /// <summary>What a setup (.stp) holds.</summary>
        private class Zustand
        {
            public double StartHz = FMin;
            public double StopHz = FMax;
            public int Punkte = 551;
            public string Messung = "RLFR";
            public double DistanzStart;
            public double DistanzStop = 30;
            public double Ausbreitung = 1.0;
            public double Kabeldämpfung;
            public Dictionary<string, double> Oben = new Dictionary<string, double> { { "RLFR", 0 }, { "RLDT", 0 } };
            public Dictionary<string, double> Unten = new Dictionary<string, double> { { "RLFR", 60 }, { "RLDT", 60 } };
            public Dictionary<string, string> Einstellungen = new Dictionary<string, string>();
            public Marker[] Marker = Enumerable.Range(0, 6).Select(i => new Marker()).ToArray();
            public bool LimitAn;
            public List<double[]> Limitpunkte = new List<double[]>();
            public int AktiverPunkt = -1;
            public double? KalStartHz;
            public double? KalStopHz;
            public int? KalPunkte;

            public Zustand Kopie()
            {
                Zustand kopie = (Zustand)MemberwiseClone();
                kopie.Oben = new Dictionary<string, double>(Oben);
                kopie.Unten = new Dictionary<string, double>(Unten);
                kopie.Einstellungen = new Dictionary<string, string>(Einstellungen);
                kopie.Marker = Marker.Select(m => new Marker { X = m.X, An = m.An, Delta = m.Delta }).ToArray();
                kopie.Limitpunkte = Limitpunkte.Select(p => (double[])p.Clone()).ToList();
                return kopie;
            }
        }
    }
}
