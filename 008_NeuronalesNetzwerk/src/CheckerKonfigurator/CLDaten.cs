/*
 * Holds the CL settings of a customer project: ten double values named after frequencies from 450
 * to 3800 MHz, further single values, a flag, and two lists of range entries. Each class is
 * [Serializable], so Kundendaten.Clonen can deep-copy it with BinaryFormatter, and
 * KonfiguratorFenster turns every public property into one editor row.
 */
using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    [Serializable]
    public class CLDaten
    {
        public double CLmitteBereich450MHz { get; set; }
        public double CLmitteBereich700MHz { get; set; }
        public double CLmitteBereich800MHz { get; set; }
        public double CLmitteBereich900MHz { get; set; }
        public double CLmitteBereich1500MHz { get; set; }
        public double CLmitteBereich1800MHz { get; set; }
        public double CLmitteBereich2100MHz { get; set; }
        public double CLmitteBereich2600MHz { get; set; }
        public double CLmitteBereich3600MHz { get; set; }
        public double CLmitteBereich3800MHz { get; set; }
        public double ClTop { get; set; }
        public double ClBottom { get; set; }
        public double ClMaxDämpfung { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so the configurator's DataGrid always has a
        /// list to bind to. Adding rows in the grid needs a parameterless constructor, which
        /// DurchschnitsmarkerDaten and CLfrequenzen have.
        /// </summary>
        public List<DurchschnitsmarkerDaten> ClDurchschnitsMarker { get; set; } = new List<DurchschnitsmarkerDaten>();
        public List<CLfrequenzen> ClFrequenzen { get; set; } = new List<CLfrequenzen>();
        public bool ClMessungMitHFKomponenten { get; set; }
    }

    /// <summary>
    /// Die zwei Positionen (MHz) eines Durchschnittsmarkers in einem Bereich.
    /// </summary>
    [Serializable]
    public class DurchschnitsmarkerDaten
    {
        public string Bereich { get; set; }
        public double Position1 { get; set; }
        public double Position2 { get; set; }
    }

    [Serializable]
    public class CLfrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
        public string Bereich { get; set; }
    }
}
