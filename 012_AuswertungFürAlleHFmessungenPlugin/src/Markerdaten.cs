using System.Collections.Generic;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// The marker rows of one evaluated trace: name, value and position per row, with the units of
    /// the set.
    /// </summary>
    public class Markerdaten
    {
        public string EinheitX = string.Empty;
        public string EinheitY = string.Empty;
        public List<string> Markername = new List<string>();
        public List<string> Messwert = new List<string>();
        public List<string> Position = new List<string>();
    }
}
