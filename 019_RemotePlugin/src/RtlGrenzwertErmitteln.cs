using System;
using System.Collections.Generic;

namespace Remote_Plugin
{
    public static class RtlGrenzwertErmitteln
    {
        /// <summary>
        /// Only an exact key match finds a limit; there is no interpolation between table entries,
        /// so 1.5 finds nothing if only 1 and 2 are keys.
        /// </summary>
        public static String Ermitteln(RtlTabelle Tabelle,Double Messwert)
        {
            Double GrenzwertD;

            //Versucht den Grenzwert zum Messwert aus dem Dictionary zu lesen
            if(Tabelle.Tabelle.TryGetValue(Messwert,out GrenzwertD))
            {
                return GrenzwertD.ToString();
            }

            // An empty string is returned when the value is not a key of the table.
            return "";
        }
    }
}
