using System;
using System.Collections.Generic;

namespace CheckerKonfigurator
{
    [Serializable]
    public class GeräteListe
    {
        public List<GeräteDaten> GeräteTypen { get; set; } = new List<GeräteDaten>();
    }

    /// <summary>
    /// Ein Gerätetyp (Teil des Gerätenamens der Messung) und seine Anzahl Messpunkte.
    /// </summary>
    [Serializable]
    public class GeräteDaten
    {
        public string GeräteTyp { get; set; }
        public int MaxPunkte { get; set; }
    }
}
