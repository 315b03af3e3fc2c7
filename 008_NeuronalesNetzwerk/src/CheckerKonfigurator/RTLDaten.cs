/*
 * Holds the RTL settings of a project: ten double values named after frequencies from 450 to 3800
 * MHz, further limits and tolerances, two nullable values, two lists of frequency ranges, and many
 * flags. All three classes are [Serializable], so Kundendaten.Clonen can deep-copy them.
 * KonfiguratorFenster picks each editor by property type: a check box for bool, a combo box for
 * the enum, a table for the lists, and a text box otherwise.
 */
using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    [Serializable]
    public class RTLDaten
    {
        public double RtlMultiMitteLimit450MHz { get; set; }
        public double RtlMultiMitteLimit700MHz { get; set; }
        public double RtlMultiMitteLimit800MHz { get; set; }
        public double RtlMultiMitteLimit900MHz { get; set; }
        public double RtlMultiMitteLimit1500MHz { get; set; }
        public double RtlMultiMitteLimit1800MHz { get; set; }
        public double RtlMultiMitteLimit2100MHz { get; set; }
        public double RtlMultiMitteLimit2600MHz { get; set; }
        public double RtlMultiMitteLimit3600MHz { get; set; }
        public double RtlMultiMitteLimit3800MHz { get; set; }
        public double RtlMultiMessbereichToleranz { get; set; }
        public double RtlAutoLimithöhe { get; set; }
        public double RtlClUmwandlungAbWertX { get; set; }
        /// <summary>
        /// Unlike the other numbers, RtlTop and RtlBottom are nullable, so a project can hold no
        /// value for them. The configurator still gives them a plain text box.
        /// </summary>
        public double? RtlTop { get; set; }
        public double? RtlBottom { get; set; }
        public double RtlMultiLimitLinieAbstandVorneUndHinten { get; set; }
        /// <summary>
        /// Both lists start empty, not null, so their DataGrids have a source. Row adding works
        /// because RTLfrequenzen and RTLlimitFrequenzen have parameterless constructors.
        /// </summary>
        public List<RTLfrequenzen> RtlFrequenzen { get; set; } = new List<RTLfrequenzen>();
        public List<RTLlimitFrequenzen> RtlLimitFrequenzen { get; set; } = new List<RTLlimitFrequenzen>();
        public bool RtlMultiBereiche { get; set; }
        public bool RtlAntAvvUnterscheidung { get; set; }
        public bool RtlKurzschlusswarnung { get; set; }
        public bool RtlAvvTest { get; set; }
        public bool RtlBereichsmarker { get; set; }
        public bool RtlClUmrechnung { get; set; }
        public bool RtlHfEinstreuungBeiLimitNichtBeachten { get; set; }
        public bool RtlHfEinstreuungsAlarmAusblenden { get; set; }
        public bool RtlLimitNachBewertenEntfernen { get; set; }
        public bool RtlLimitsF1F2Kontrollieren { get; set; }
        public bool RtlMultiLimitLinieÜberKompletteBreite { get; set; }
    }

    /// <summary>
    /// Ein Messbereich von F1 bis F2 (MHz).
    /// </summary>
    [Serializable]
    public class RTLfrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
        public string Bereich { get; set; }
    }

    /// <summary>
    /// Ein Limitbereich von F1 bis F2 (MHz) für Antennen- oder AVV-Messungen.
    /// </summary>
    [Serializable]
    public class RTLlimitFrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
        public string Bereich { get; set; }
        /// <summary>
        /// Starts as undefined rather than as the enum's first member avv. So a new limit range,
        /// including one added as a grid row, is neither ant nor avv until it is set.
        /// </summary>
        public LimitTyp AvvJaNein { get; set; } = LimitTyp.undefined;
        public string TextMaxMarker { get; set; }
    }
}
