using System.Collections.Generic;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// The total length and the lengths between neighbouring markers of one evaluated trace.
    /// </summary>
    public class Kabelsegment
    {
        public List<string> Teillänge_Bezeichnung = new List<string>();
        public List<string> Teillänge = new List<string>();
        public string Maßeinheit = string.Empty;
    }
}
