/*
 * Holds the data of the connected device: frequency range, point counts, display range, output
 * power, bandwidths and identification. Transmission keeps its own upper frequency, point count
 * and display range, while F1 is shared by all modes. Each value can be read through a property
 * and is changed only through its Set method.
 */
using System;

namespace Remote_Plugin
{
    /// <summary>
    /// Limits of the connected device: frequency range in MHz, point counts, display range in dB
    /// and its identification. Set once after the device has answered (MessgeräteParameterZuweisen
    /// and SerienNummerRauspulen).
    /// </summary>
    [Serializable]
    public class Messgerät
    {
        private double m_f1;
        private double m_f2;
        /// <summary>
        /// Read in transmission in place of m_f2; the lower end stays m_f1.
        /// </summary>
        private double m_f2Transmission;
        private uint m_messpunkte;
        /// <summary>
        /// Unsigned; MarkerHelfer.AnzahlMesspunkte casts it to int and picks this count in every
        /// mode except transmission.
        /// </summary>
        private uint m_messpunkteTransmission;
        private double m_bandbreiteInHz;
        /// <summary>
        /// Display range outside transmission; transmission uses m_transmissionTop and
        /// m_transmissionButtom.
        /// </summary>
        private double m_top;
        private double m_bottom;
        private double m_transmissionTop;
        private double m_transmissionButtom;
        private double m_outputPower;
        private double m_rbwBandbreiteTransmission;
        /// <summary>
        /// Strings start empty, so reading before the device has answered gives "" and not null.
        /// </summary>
        private string m_serienNummer = "";
        private string m_serienNummer2 = "";
        private string m_gerätetyp = "";
        /// <summary>
        /// Starts at 1 until SetAnzahlMessgeräte sets another count.
        /// </summary>
        private int m_anzahlMessgeräte = 1;

        public double F1 => m_f1;
        public double F2 => m_f2;
        public double F2Transmission => m_f2Transmission;
        public uint Messpunkte => m_messpunkte;
        public uint MesspunkteTransmission => m_messpunkteTransmission;
        public double BandbreiteInHz => m_bandbreiteInHz;
        public double Top => m_top;
        public double Bottom => m_bottom;
        public double TransmissionTop => m_transmissionTop;
        public double TransmissionButtom => m_transmissionButtom;
        public double OutputPower => m_outputPower;
        public double RBWBandbreiteTransmission => m_rbwBandbreiteTransmission;
        public string SerienNummer => m_serienNummer;
        public string Gerätetyp => m_gerätetyp;
        public int AnzahlMessgeräte => m_anzahlMessgeräte;

        /// <summary>
        /// The setters store the value as given, with no range or order check, for example F1 below
        /// F2.
        /// </summary>
        public void SetF1(double f1) => m_f1 = f1;
        public void SetF2(double f2) => m_f2 = f2;
        public void SetF2Transmission(double f2) => m_f2Transmission = f2;
        public void SetMesspunkte(uint punkte) => m_messpunkte = punkte;
        public void SetMesspunkteTransmission(uint punkte) => m_messpunkteTransmission = punkte;
        public void SetBandbreiteInHz(double bandbreite) => m_bandbreiteInHz = bandbreite;
        public void SetTop(double top) => m_top = top;
        public void SetBottom(double bottom) => m_bottom = bottom;
        public void SetTransmissionTop(double top) => m_transmissionTop = top;
        public void SetTransmissionButtom(double bottom) => m_transmissionButtom = bottom;
        public void SetOutputPower(double leistung) => m_outputPower = leistung;
        public void SetRBWBandbreiteTransmission(double bandbreite) => m_rbwBandbreiteTransmission = bandbreite;
        public void SetSeriennummer(string serienNummer) => m_serienNummer = serienNummer;
        public void SetSeriennummer2(string serienNummer) => m_serienNummer2 = serienNummer;
        public void SetGerätetyp(string gerätetyp) => m_gerätetyp = gerätetyp;
        public void SetAnzahlMessgeräte(int anzahl) => m_anzahlMessgeräte = anzahl;
    }
}
