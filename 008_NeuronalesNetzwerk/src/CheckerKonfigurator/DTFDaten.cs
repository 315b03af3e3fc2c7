/*
 * Holds the DTF settings of a project: many double limits and distances, a list of frequency
 * pairs, and a set of flags. Like the other parts, it is [Serializable] for Kundendaten.Clonen.
 * The window edits it through reflection, so a renamed property changes the label key, and a
 * property of a new type falls back to a text box.
 */
using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    [Serializable]
    public class DTFDaten
    {
        public double DftKabelwerteMaxDbProMeter { get; set; }
        public double DftKabelwerteMinDbProMeter { get; set; }
        public double DftKabelwerteMaxPropVel { get; set; }
        public double DftKabelwerteMinPropVel { get; set; }
        public double DtfTop { get; set; }
        public double DtfBottom { get; set; }
        public double DtfD2AbstandUnterXminHalbieren { get; set; }
        public double DtfD2minAbstandANT { get; set; }
        public double DtfD2maxAbstandANT { get; set; }
        public double DtfD2minAbstandAVV { get; set; }
        public double DtfD2maxAbstandAVV { get; set; }
        /// <summary>
        /// Prozent der Messlänge.
        /// </summary>
        public double DtfD2minAbstandPeak { get; set; }
        public double DtfD2maxAbstandPeak { get; set; }
        public double DtfLimitKabelDTF { get; set; }
        public double DtfLimitÜbergangDTF { get; set; }
        public double DtfLoseSteckerBewertungsobergrenze { get; set; }
        public double DtfMarkerAusblendenUnterXdB { get; set; }
        public double DtfMaxDmaxLänge { get; set; }
        /// <summary>
        /// Starts as an empty list, so the DataGrid bound to it never gets null, and a new row
        /// creates a DTFfrequenzen with zeros and NurF2 false.
        /// </summary>
        public List<DTFfrequenzen> DtfFrequenzen { get; set; } = new List<DTFfrequenzen>();
        /// <summary>
        /// Each of these bool properties becomes a CheckBox bound two-way in the configurator, so
        /// ticking it writes straight into this object.
        /// </summary>
        public bool DtfLimitKabelNiemalsRot { get; set; }
        public bool DtfLimitSteckerNiemalsRot { get; set; }
        public bool DtfLimitNachBewertenEntfernen { get; set; }
        public bool DtfMarkierteSteckerIgnorieren { get; set; }
        public bool DtfMessungenTerminiert { get; set; }
        public bool DtfPeakÜberprüfung { get; set; }
        public bool DtfPrüfung { get; set; }
        public bool DtfSchlechtesterKabelwertMarkieren { get; set; }
    }

    /// <summary>
    /// Start- und Stopfrequenz einer DTF-Messung; NurF2: nur die Stopfrequenz muss stimmen.
    /// </summary>
    [Serializable]
    public class DTFfrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
        public bool NurF2 { get; set; }
    }
}
