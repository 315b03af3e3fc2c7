// Stand-in for the handheld cable and antenna analyser (Site Master, the S331D/S332D/S311D/S312D/JD725A record
// layout) that 018's "GerätImport" panel reads over RS232 through MySerialPort, Gerät.GetGerätetyp and
// AnritsuSiteMaster. No such device is here. This stand-in answers the requests that code sends, in the byte
// layout it parses (big-endian, see ByteKonvertierungen): 0x45 identification, 0xDD serial number, 0x18 list of
// stored traces, 0x21 n stored trace in slot n, 0xFF end of transfer. The stored traces are computed from its
// own state: a cable with an antenna at the test port (reflection traces) and carriers over a noise floor
// (analyser trace). Switched off (Eingeschaltet = false), it answers nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SiteMasterStandIn
{
    public enum Messart : byte
    {
        LogMag = 0x00,
        VSWR = 0x10,
        Signalquellen = 0x30,
    }

    /// <summary>
    /// What hangs at the test port: a cable (length, velocity factor, loss) ending in an antenna that is a series
    /// resonant circuit, with a small reflection at the connector; and the carriers the analyser receives.
    /// </summary>
    public sealed class Messobjekt
    {
        public double KabelLängeM = 12.5;
        public double Verkürzungsfaktor = 0.88;
        public double DämpfungDbProMBei1GHz = 0.11;
        public double SteckerGamma = 0.015;
        public double AntenneResonanzHz = 1.85e9;
        public double AntenneWiderstand = 52.0;
        public double AntenneGüte = 6.0;
        public double Rauschpegel = -98.0;
        public List<Träger> Träger = new List<Träger>
        {
            new Träger { FrequenzHz = 1.8136e9, PegelDbm = -52.0, BreiteHz = 4.0e6 },
            new Träger { FrequenzHz = 1.8600e9, PegelDbm = -67.5, BreiteHz = 1.6e6 },
        };

        /// <summary>
        /// Reflection coefficient at the test port: the antenna's Γ, damped twice by the cable and turned by its
        /// electrical length, plus the connector's reflection.
        /// </summary>
        public void Reflexion(double f, out double betrag, out double phaseGrad)
        {
            double x = AntenneWiderstand * AntenneGüte * (f / AntenneResonanzHz - AntenneResonanzHz / f);
            // ΓA = (R + jX - 50) / (R + jX + 50)
            double nr = AntenneWiderstand - 50.0, dr = AntenneWiderstand + 50.0;
            double nenner = dr * dr + x * x;
            double gr = (nr * dr + x * x) / nenner;
            double gi = (x * dr - nr * x) / nenner;

            double dämpfungDb = 2.0 * DämpfungDbProMBei1GHz * Math.Sqrt(f / 1e9) * KabelLängeM;
            double faktor = Math.Pow(10.0, -dämpfungDb / 20.0);
            double winkel = -2.0 * 2.0 * Math.PI * f * KabelLängeM / (Verkürzungsfaktor * 299792458.0);
            double c = Math.Cos(winkel), s = Math.Sin(winkel);
            double re = faktor * (gr * c - gi * s) + SteckerGamma;
            double im = faktor * (gr * s + gi * c);

            betrag = Math.Sqrt(re * re + im * im);
            phaseGrad = Math.Atan2(im, re) * 180.0 / Math.PI;
        }

        /// <summary>
        /// Level in dBm seen with the resolution bandwidth rbw: noise floor plus each carrier spread evenly over its
        /// bandwidth, with a Gaussian skirt of one rbw at its edges.
        /// </summary>
        public double Pegel(double f, double rbw)
        {
            double mw = Math.Pow(10.0, Rauschpegel / 10.0);
            foreach (Träger t in Träger)
            {
                double dichte = Math.Pow(10.0, t.PegelDbm / 10.0) * Math.Min(1.0, rbw / t.BreiteHz);
                double abstand = Math.Max(0.0, Math.Abs(f - t.FrequenzHz) - t.BreiteHz / 2.0) / rbw;
                mw += dichte * Math.Exp(-abstand * abstand);
            }
            return 10.0 * Math.Log10(mw);
        }
    }

    public sealed class Träger
    {
        public double FrequenzHz;
        public double PegelDbm;
        public double BreiteHz;
    }

    /// <summary>
    /// One trace stored in the device: its setup; the points are measured on the Messobjekt when it is read.
    /// </summary>
    public sealed class GespeicherteMessung
    {
        public ushort Slot;
        public string Name;
        public Messart Art;
        public DateTime Zeit;
        public uint StartHz;
        public uint StopHz;
        public ushort Punkte;
        public bool Kalibriert = true;
        public double SkalaObenDb = 0.0;
        public double SkalaUntenDb = -40.0;
        public double GrenzwertDb = -14.0;
        public double RbwHz = 30e3;
        public double ReferenzpegelDbm = -30.0;
        public double DbProTeilung = 10.0;

        public bool IstAnalysator
        {
            get { return Art == Messart.Signalquellen; }
        }

        public double Frequenz(int i)
        {
            return StartHz + (double)(StopHz - StartHz) * i / (Punkte - 1);
        }

        /// <summary>
        /// The points as the device measures them: |Γ| for reflection traces, the level in dBm for the analyser.
        /// </summary>
        public double[] Werte(Messobjekt objekt)
        {
            double[] werte = new double[Punkte];
            for (int i = 0; i < Punkte; i++)
            {
                if (IstAnalysator)
                {
                    werte[i] = objekt.Pegel(Frequenz(i), RbwHz);
                }
                else
                {
                    double betrag, phase;
                    objekt.Reflexion(Frequenz(i), out betrag, out phase);
                    werte[i] = betrag;
                }
            }
            return werte;
        }

        public double[] Phasen(Messobjekt objekt)
        {
            double[] phasen = new double[Punkte];
            for (int i = 0; i < Punkte && !IstAnalysator; i++)
            {
                double betrag;
                objekt.Reflexion(Frequenz(i), out betrag, out phasen[i]);
            }
            return phasen;
        }
    }

    public sealed class SiteMaster
    {
        public string Modell = "S331D";
        public string Softwareversion = "3.21";
        public int Seriennummer = 20534117;
        public bool Eingeschaltet = true;
        public Messobjekt Messobjekt = new Messobjekt();
        public List<GespeicherteMessung> Messungen = new List<GespeicherteMessung>();

        private int m_befehl = -1;

        /// <summary>
        /// A device with three stored traces: return loss and VSWR of the antenna line, and the carriers in the
        /// 1800 MHz band.
        /// </summary>
        public static SiteMaster MitMessungen()
        {
            SiteMaster gerät = new SiteMaster();
            gerät.Messungen.Add(new GespeicherteMessung
            {
                Slot = 2, Name = "SEKTOR A RL", Art = Messart.LogMag, Zeit = new DateTime(2026, 11, 3, 9, 14, 22),
                StartHz = 1700000000, StopHz = 2000000000, Punkte = 130,
            });
            gerät.Messungen.Add(new GespeicherteMessung
            {
                Slot = 5, Name = "SEKTOR A VSWR", Art = Messart.VSWR, Zeit = new DateTime(2026, 11, 3, 9, 16, 5),
                StartHz = 1500000000, StopHz = 2200000000, Punkte = 260, Kalibriert = false,
            });
            gerät.Messungen.Add(new GespeicherteMessung
            {
                Slot = 9, Name = "BAND 1800", Art = Messart.Signalquellen, Zeit = new DateTime(2026, 11, 4, 14, 2, 58),
                StartHz = 1800000000, StopHz = 1880000000, Punkte = 401,
            });
            return gerät;
        }

        /// <summary>
        /// Takes one byte from the program; returns the reply when a request is complete, else null.
        /// </summary>
        public byte[] Empfangen(byte b)
        {
            if (!Eingeschaltet)
            {
                m_befehl = -1;
                return null;
            }
            if (m_befehl >= 0)
            {
                int befehl = m_befehl;
                m_befehl = -1;
                return befehl == 0x21 ? MessungSenden(b) : null;
            }
            switch (b)
            {
                case 0x45:
                    return Kennung();
                case 0xDD:
                    Puffer nummer = new Puffer(4);
                    nummer.Int(0, Seriennummer);
                    return nummer.Daten;
                case 0x18:
                    return Verzeichnis();
                case 0x11:
                case 0x21:
                case 0x32:
                case 0xC5:
                    // requests with a parameter byte; only 0x21 (this model's trace request) is answered
                    m_befehl = b;
                    return null;
                default:
                    // 0xFF ends a transfer; anything else is not understood and gets no answer
                    return null;
            }
        }

        private byte[] Kennung()
        {
            // 13 characters: two the program skips (the request and 0), the model (7) and the software version (4),
            // padded with blanks
            Puffer p = new Puffer(13);
            p.Daten[0] = 0x45;
            p.Text(2, Modell.PadRight(7), 7);
            p.Text(9, Softwareversion.PadRight(4), 4);
            return p.Daten;
        }

        private byte[] Verzeichnis()
        {
            // count, then 41 bytes per trace: the slot, and the name in the last 16 bytes
            Puffer p = new Puffer(2 + 41 * Messungen.Count);
            p.UShort(0, (ushort)Messungen.Count);
            for (int i = 0; i < Messungen.Count; i++)
            {
                p.UShort(2 + i * 41, Messungen[i].Slot);
                p.Text(2 + i * 41 + 25, Messungen[i].Name, 16);
            }
            return p.Daten;
        }

        private byte[] MessungSenden(byte slot)
        {
            GespeicherteMessung m = Messungen.FirstOrDefault(x => x.Slot == slot);
            if (m == null)
                return null;
            double[] werte = m.Werte(Messobjekt);
            Puffer p = new Puffer(m.IstAnalysator ? 431 + 4 * m.Punkte : 324 + 8 * m.Punkte);
            p.Text(4, Modell, 7);
            p.Text(11, Softwareversion, 4);
            p.Daten[15] = (byte)m.Art;
            p.Text(20, m.Zeit.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), 10);
            p.Text(30, m.Zeit.ToString("HH:mm:ss", CultureInfo.InvariantCulture), 8);
            p.UShort(54, m.Punkte);
            p.UInt(56, m.StartHz);
            p.UInt(60, m.StopHz);

            // markers M1 on the highest and M2 on the lowest point
            int höchster = Array.IndexOf(werte, werte.Max());
            int tiefster = Array.IndexOf(werte, werte.Min());

            if (m.IstAnalysator)
            {
                p.UInt(64, (m.StartHz + m.StopHz) / 2);
                p.UInt(68, m.StopHz - m.StartHz);
                p.UInt(72, (m.StopHz - m.StartHz) / (uint)(m.Punkte - 1));
                p.UInt(76, Roh((m.ReferenzpegelDbm + 270.0) * 1000.0));
                p.UInt(80, Roh(m.DbProTeilung * 1000.0));
                p.UShort(84, (ushort)höchster);
                p.UShort(86, (ushort)tiefster);
                p.UInt(96, Roh((m.GrenzwertDb + 270.0) * 1000.0));
                p.UInt(260, Roh(m.RbwHz));
                p.UInt(264, Roh(m.RbwHz / 3.0));
                p.Daten[291] = 0x03;
                p.Daten[294] = 0x04;
                p.UInt(298, 270000);
                p.UShort(334, 1);
                p.UInt(336, 25000000);
                p.UInt(340, 4000000000);
                for (int i = 0; i < m.Punkte; i++)
                    p.Int(431 + i * 4, (int)Math.Round((werte[i] + 270.0) * 1000.0));
            }
            else
            {
                double[] phasen = m.Phasen(Messobjekt);
                p.UInt(64, (m.StopHz - m.StartHz) / (uint)(m.Punkte - 1));
                p.UInt(68, Roh(-m.SkalaObenDb * 1000.0));
                p.UInt(72, Roh(-m.SkalaUntenDb * 1000.0));
                p.UShort(76, (ushort)höchster);
                p.UShort(78, (ushort)tiefster);
                p.UInt(88, Roh(-m.GrenzwertDb * 1000.0));
                for (int i = 0; i < 5; i++)
                    p.Daten[92 + i * 14] = (byte)(i + 1);
                p.UInt(182, Roh(Messobjekt.Verkürzungsfaktor * 100000.0));
                p.UInt(186, Roh(Messobjekt.DämpfungDbProMBei1GHz * 100000.0));
                p.Daten[194] = 0x03;
                p.Daten[195] = (byte)m.Punkte;
                p.Daten[196] = 0x80 | 0x01;
                p.Daten[198] = (byte)(m.Kalibriert ? 1 : 0);
                for (int i = 0; i < m.Punkte; i++)
                {
                    p.Int(324 + i * 8, (int)Math.Round(werte[i] * 10000.0));
                    p.Int(328 + i * 8, (int)Math.Round(phasen[i] * 10.0));
                }
            }
            return p.Daten;
        }

        private static uint Roh(double wert)
        {
            return (uint)Math.Round(wert);
        }

        private sealed class Puffer
        {
            public readonly byte[] Daten;

            public Puffer(int länge)
            {
                Daten = new byte[länge];
            }

            public void UShort(int index, ushort wert)
            {
                Daten[index] = (byte)(wert >> 8);
                Daten[index + 1] = (byte)wert;
            }

            public void UInt(int index, uint wert)
            {
                Daten[index] = (byte)(wert >> 24);
                Daten[index + 1] = (byte)(wert >> 16);
                Daten[index + 2] = (byte)(wert >> 8);
                Daten[index + 3] = (byte)wert;
            }

            public void Int(int index, int wert)
            {
                UInt(index, (uint)wert);
            }

            public void Text(int index, string text, int länge)
            {
                byte[] zeichen = Encoding.ASCII.GetBytes(text);
                Array.Copy(zeichen, 0, Daten, index, Math.Min(länge, zeichen.Length));
            }
        }
    }
}
