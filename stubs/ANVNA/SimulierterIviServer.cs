// Part of the ANVNA stand-in: the IVI server with the simulated USB VNA (one or two MS46121 units) that the
// driver functions in ANVNA.cs work on. Each driver session keeps its channels (points, start/stop, IF bandwidth,
// trigger mode, calibration) and their traces (measurement, format, time domain settings, dielectric, limit lines,
// markers, last sweep); saved channel states stay with the server. Sweeps are computed from a Kabelmodell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AnvnaSimulation
{
    /// <summary>
    /// Holds the simulated server's state in process-wide static fields: open sessions by id, saved
    /// channel states shared by all sessions, and settings for server presence, responsiveness,
    /// model, serial numbers and unit count. Each Sitzung creates a Kanal on first access, and each
    /// Kanal creates a Spur the same way. Messen fills every trace's Daten from the shared
    /// Kabelmodell and adds fixed error terms unless a calibration made for the current sweep is
    /// active. Kopie deep-copies traces, limits and markers when states are saved or recalled.
    /// </summary>
    public static class SimulierterIviServer
    {
        private static readonly Dictionary<uint, Sitzung> m_sitzungen = new Dictionary<uint, Sitzung>();
        private static uint m_nächsteSitzung = 1;

        internal static readonly object Sperre = new object();
        internal static readonly Dictionary<string, Kanal> GespeicherteZustände = new Dictionary<string, Kanal>(StringComparer.OrdinalIgnoreCase);

        /// <summary>False: InitWithOptions finds no server at the socket.</summary>
        public static bool Läuft { get; set; } = true;

        /// <summary>False: every call on an open session runs into the timeout.</summary>
        public static bool Antwortet { get; set; } = true;

        public static string Modell { get; set; } = "MS46121A";

        public static uint Seriennummer1 { get; set; } = 1402001;

        public static uint Seriennummer2 { get; set; } = 1402002;

        /// <summary>Units on the server; S21/S12 need two.</summary>
        public static uint AnzahlEinheiten { get; set; } = 1;

        public static Kabelmodell Kabel { get; } = new Kabelmodell();

        public static Messobjekt Messobjekt { get; set; } = Messobjekt.Kabel;

        public static IEnumerable<string> GespeicherteNamen
        {
            get
            {
                lock (Sperre)
                {
                    return GespeicherteZustände.Keys.ToList();
                }
            }
        }

        /// <summary>The state of channel 1 of the newest open session, for a look from outside.</summary>
        public static Kanal Kanal1
        {
            get
            {
                lock (Sperre)
                {
                    return m_sitzungen.Count == 0 ? null : m_sitzungen[m_sitzungen.Keys.Max()].Kanal(1);
                }
            }
        }

        public static double FMax => Modell.EndsWith("B") ? 6e9 : 4e9;

        internal static uint Öffnen()
        {
            uint id = m_nächsteSitzung++;
            m_sitzungen[id] = new Sitzung();
            return id;
        }

        internal static Sitzung Finden(uint id)
        {
            return m_sitzungen.TryGetValue(id, out Sitzung sitzung) ? sitzung : null;
        }

        internal static void Schließen(uint id)
        {
            m_sitzungen.Remove(id);
        }
    }

    internal class Sitzung
    {
        private readonly Dictionary<int, Kanal> m_kanäle = new Dictionary<int, Kanal>();

        public Kanal Kanal(int nummer)
        {
            if (!m_kanäle.TryGetValue(nummer, out Kanal kanal))
            {
                kanal = new Kanal(nummer);
                m_kanäle[nummer] = kanal;
            }
            return kanal;
        }

        public void Voreinstellen()
        {
            m_kanäle.Clear();
        }

        public void Zurückholen(int nummer, Kanal gespeichert)
        {
            m_kanäle[nummer] = gespeichert.Kopie(nummer);
        }
    }

    public class Kanal
    {
        internal Kanal(int nummer)
        {
            Nummer = nummer;
        }

        public int Nummer { get; private set; }
        public uint Punkte { get; internal set; } = 201;
        public double StartHz { get; internal set; } = 1e6;
        public double StopHz { get; internal set; } = SimulierterIviServer.FMax;
        public double IfBandbreite { get; internal set; } = 1e3;
        public uint Triggermodus { get; internal set; }
        public uint AnzahlMessungen { get; internal set; } = 1;

        internal Dictionary<int, Spur> Spuren = new Dictionary<int, Spur>();

        // Calibration being collected: type, ports and standards measured so far.
        internal bool KalLäuft;
        internal uint KalTyp;
        internal HashSet<uint> KalStandards = new HashSet<uint>();

        // The calibration in force and the sweep it was made for.
        internal bool KalVorhanden;
        internal bool KalAktiv;
        internal uint KalTypFertig;
        internal double KalStartHz;
        internal double KalStopHz;
        internal uint KalPunkte;

        public bool Kalibriert => KalVorhanden && KalStartHz == StartHz && KalStopHz == StopHz && KalPunkte == Punkte;

        public Spur Spur(int nummer)
        {
            if (!Spuren.TryGetValue(nummer, out Spur spur))
            {
                spur = new Spur();
                Spuren[nummer] = spur;
            }
            return spur;
        }

        internal Kanal Kopie(int nummer)
        {
            Kanal kopie = (Kanal)MemberwiseClone();
            kopie.Nummer = nummer;
            kopie.Spuren = Spuren.ToDictionary(s => s.Key, s => s.Value.Kopie());
            kopie.KalStandards = new HashSet<uint>(KalStandards);
            return kopie;
        }

        /// <summary>
        /// One sweep over start..stop: each trace's measurement, corrected if the calibration holds, in the
        /// trace's domain, formatted as log magnitude (dB).
        /// </summary>
        internal void Messen()
        {
            int n = (int)Punkte;
            foreach (Spur spur in Spuren.Values)
            {
                Complex[] werte = new Complex[n];
                bool transmission = spur.Empfangsport != spur.Quellport;
                for (int k = 0; k < n; k++)
                {
                    double f = n > 1 ? StartHz + k * (StopHz - StartHz) / (n - 1) : StartHz;
                    werte[k] = transmission ? Transmission(f) : Reflexion(f);
                }
                if (!transmission && spur.ZeitbereichTyp == ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_TIMEBANDPASS)
                {
                    double verkürzung = 1.0 / Math.Sqrt(spur.Dielektrizität > 0 ? spur.Dielektrizität : 1.0);
                    werte = Kabelmodell.Distanzbereich(werte, StartHz, StopHz, spur.ZeitbereichStart, spur.ZeitbereichStop, n, verkürzung, 0.0);
                }
                spur.Daten = werte.Select(w => (float)(20.0 * Math.Log10(Math.Max(w.Magnitude, 1e-6)))).ToArray();
            }
        }

        private Complex Reflexion(double f)
        {
            Complex gamma = SimulierterIviServer.Messobjekt == Messobjekt.Kabel ? SimulierterIviServer.Kabel.Reflexion(f) : Complex.Zero;
            if (Kalibriert && KalAktiv)
            {
                return gamma;
            }
            // Unlike a real instrument, which reports what its hardware actually measures, the
            // uncorrected reading here comes from fixed directivity, source-match and tracking
            // terms with small delays, so it is the same on every sweep.
            Complex e00 = 0.06 * Complex.Exp(new Complex(0, -2 * Math.PI * f * 0.15e-9));
            Complex e11 = new Complex(0.08, -0.04);
            Complex e10e01 = 0.9 * Complex.Exp(new Complex(0, -2 * Math.PI * f * 0.8e-9));
            return e00 + e10e01 * gamma / (1 - e11 * gamma);
        }

        private Complex Transmission(double f)
        {
            if (SimulierterIviServer.AnzahlEinheiten < 2)
            {
                // No second unit: only the receiver's noise floor.
                return 3e-5;
            }
            double db = SimulierterIviServer.Messobjekt == Messobjekt.Kabel ? SimulierterIviServer.Kabel.TransmissionDb(f) : 0.0;
            if (!(Kalibriert && KalAktiv && KalTypFertig != ANVNA.VAL_ANRITSU_VNA_CALIBRATION_TYPE_FULLONEPORT))
            {
                db += -2.0 - 0.4 * f / 1e9;
            }
            return Math.Pow(10.0, db / 20.0);
        }
    }

    public class Spur
    {
        public int Empfangsport { get; internal set; } = 1;
        public int Quellport { get; internal set; } = 1;
        public uint Format { get; internal set; } = ANVNA.VAL_ANRITSU_VNA_MEASUREMENT_LOG_MAG;
        public uint ZeitbereichTyp { get; internal set; } = ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_FREQUENCYNOTIMEGATE;
        public uint ZeitbereichAntwort { get; internal set; }
        public uint ZeitbereichEinheit { get; internal set; }
        public uint Fensterform { get; internal set; }
        public double ZeitbereichStart { get; internal set; }
        public double ZeitbereichStop { get; internal set; } = 10;
        public uint DielektrikumArt { get; internal set; }
        public double Dielektrizität { get; internal set; } = 1.0;
        public List<Limit> Limits { get; private set; } = new List<Limit>();
        public Marker[] Marker { get; private set; } = Enumerable.Range(0, 12).Select(i => new Marker()).ToArray();
        internal float[] Daten;

        internal Spur Kopie()
        {
            Spur kopie = (Spur)MemberwiseClone();
            kopie.Limits = Limits.Select(l => (Limit)l.Clone()).ToList();
            kopie.Marker = Marker.Select(m => (Marker)m.Clone()).ToArray();
            kopie.Daten = null;
            return kopie;
        }
    }

    public class Limit : ICloneable
    {
        public double X1;
        public double X2;
        public float Y1;
        public float Y2;
        public float An;
        public uint Typ;

        public object Clone() => MemberwiseClone();
    }

    public class Marker : ICloneable
    {
        public double Frequenz;
        public uint Option;
        public double Position;
        public ushort An;

        public object Clone() => MemberwiseClone();
    }
}
