/*
 * A serializable bag of run inputs that Kundendaten holds and the configurator window edits row by
 * row.
 */
using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    /// <summary>
    /// Die Eingaben vor einem Prüflauf.
    /// </summary>
    [Serializable]
    public class CheckerParameter
    {
        public double NeuesRTLlimitFürAlle { get; set; }
        public bool LimitsUndMarkerSetzen { get; set; }
        public string BemerkungDTF { get; set; }
        public string BemerkungRTL { get; set; }
        public string BemerkungCL { get; set; }
        public string BemerkungTransmission { get; set; }
        public string BemerkungPIM { get; set; }
        /// <summary>
        /// Both lists start empty. Because List&lt;double&gt; implements IList, the configurator
        /// shows them as tables rather than text boxes.
        /// </summary>
        public List<double> MultiRTLLimitMittenFrequenzListe { get; set; } = new List<double>();
        public List<double> MultiCLLimitMittenFrequenzListe { get; set; } = new List<double>();
    }
}
