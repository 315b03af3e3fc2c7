using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    [Serializable]
    public class PIMDaten
    {
        public bool PimDBcInDbmUmwandeln { get; set; }
        public double PimIMxOutputpower { get; set; }
        public double PimIMxTestzeit { get; set; }
        public double PimVsTimeTop { get; set; }
        public double PimVsTimeBottom { get; set; }
        public List<PIMimXfrequenzen> PimImXfrequenzen { get; set; } = new List<PIMimXfrequenzen>();
        public List<PIMlimitFrequenzen> PimLimitFrequenzen { get; set; } = new List<PIMlimitFrequenzen>();
    }

    /// <summary>
    /// Die Trägerfrequenzen F1 und F2 (MHz) einer PIM-Messung.
    /// </summary>
    [Serializable]
    public class PIMimXfrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
    }

    /// <summary>
    /// Das Limit (dBm) für Messungen, deren Träger das Band F1 bis F2 (MHz) umfassen.
    /// </summary>
    [Serializable]
    public class PIMlimitFrequenzen
    {
        public double F1 { get; set; }
        public double F2 { get; set; }
        public double Limit { get; set; }
    }
}
