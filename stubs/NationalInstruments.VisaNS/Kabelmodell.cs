// Part of the NI-VISA stand-in (simulated S331E): the device under test at the instrument's port, a coaxial
// cable with one fault, and the transform from frequency to distance that the instrument computes.
using System;
using System.Numerics;

namespace NationalInstruments.VisaNS.Simulation
{
    public enum Messobjekt
    {
        Kabel,
        Durchverbindung
    }

    /// <summary>
    /// A cable of Länge metres with velocity factor Verkürzungsfaktor and loss DämpfungBei1GHz (dB/m, rising with
    /// the square root of the frequency), a connector at 0 m, a fault of reflection Fehlerreflexion at Fehlerort
    /// metres and a termination at its end. Single reflections only.
    /// </summary>
    public class Kabelmodell
    {
        public const double Lichtgeschwindigkeit = 299792458.0;

        public double Länge { get; set; } = 30.0;
        public double Verkürzungsfaktor { get; set; } = 0.8;
        public double DämpfungBei1GHz { get; set; } = 0.2;
        public double Fehlerort { get; set; } = 12.0;
        public double Fehlerreflexion { get; set; } = 0.3;
        public double Abschlussreflexion { get; set; } = 0.05;
        public double Steckerreflexion { get; set; } = 0.02;

        public double DämpfungDbProMeter(double frequenzHz)
        {
            return DämpfungBei1GHz * Math.Sqrt(Math.Abs(frequenzHz) / 1e9);
        }

        /// <summary>
        /// exp(-2·γ·d): the way to a point d metres down the cable and back.
        /// </summary>
        private Complex HinUndZurück(double frequenzHz, double meter)
        {
            double alpha = DämpfungDbProMeter(frequenzHz) * Math.Log(10.0) / 20.0;
            double beta = 2.0 * Math.PI * frequenzHz / (Verkürzungsfaktor * Lichtgeschwindigkeit);
            return Complex.Exp(new Complex(-2.0 * alpha * meter, -2.0 * beta * meter));
        }

        public Complex Reflexion(double frequenzHz)
        {
            Complex gamma = Steckerreflexion;
            double durchlass = 1.0;
            if (Fehlerort > 0 && Fehlerort < Länge)
            {
                gamma += Fehlerreflexion * HinUndZurück(frequenzHz, Fehlerort);
                durchlass = 1.0 - Fehlerreflexion * Fehlerreflexion;
            }
            return gamma + Abschlussreflexion * durchlass * HinUndZurück(frequenzHz, Länge);
        }

        /// <summary>
        /// |S21| in dB: the loss of the whole cable plus the mismatch loss at connector and fault.
        /// </summary>
        public double TransmissionDb(double frequenzHz)
        {
            double fehler = (Fehlerort > 0 && Fehlerort < Länge) ? Fehlerreflexion : 0.0;
            return -DämpfungDbProMeter(frequenzHz) * Länge
                + 10.0 * Math.Log10(1.0 - fehler * fehler)
                + 10.0 * Math.Log10(1.0 - Steckerreflexion * Steckerreflexion);
        }

        /// <summary>
        /// Distance domain as the instrument computes it: the frequency points weighted with a Hann window (nominal
        /// side lobes) and transformed to nD distances dStart..dStop, using the velocity factor set on the instrument
        /// and compensated for its cable loss setting (dB/m, both ways).
        /// </summary>
        public static Complex[] Distanzbereich(Complex[] frequenzpunkte, double fStart, double fStop, double dStart, double dStop, int nD, double verkürzungsfaktor, double kabeldämpfung)
        {
            int nF = frequenzpunkte.Length;
            Complex[] ergebnis = new Complex[nD];
            if (nF < 2 || nD < 1 || verkürzungsfaktor <= 0)
            {
                return ergebnis;
            }
            double[] fenster = new double[nF];
            double summe = 0;
            for (int k = 0; k < nF; k++)
            {
                fenster[k] = 0.5 - 0.5 * Math.Cos(2.0 * Math.PI * k / (nF - 1));
                summe += fenster[k];
            }
            for (int i = 0; i < nD; i++)
            {
                double d = nD > 1 ? dStart + i * (dStop - dStart) / (nD - 1) : dStart;
                Complex wert = Complex.Zero;
                for (int k = 0; k < nF; k++)
                {
                    double f = fStart + k * (fStop - fStart) / (nF - 1);
                    double phase = 2.0 * 2.0 * Math.PI * f * d / (verkürzungsfaktor * Lichtgeschwindigkeit);
                    wert += fenster[k] * frequenzpunkte[k] * new Complex(Math.Cos(phase), Math.Sin(phase));
                }
                ergebnis[i] = wert / summe * Math.Pow(10.0, 2.0 * kabeldämpfung * d / 20.0);
            }
            return ergebnis;
        }
    }
}
