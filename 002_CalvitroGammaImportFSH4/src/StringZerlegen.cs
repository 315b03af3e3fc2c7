using System.Text;

namespace Calvitro.Gamma.ImportFSH4
{
    static class StringZerlegen
    {
        /// <summary>
        /// Dreht den Namenstring aus der Datei korrekt herum
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string Namenumdrehen(string name)
        {
            string s;
            StringBuilder c = new StringBuilder();
            for (int i = name.Length - 1; i > -1; i--)
            {
                s = name.Substring(i, 1);
                c.Append(s);
            }
            return c.ToString();
        }
        /// <summary>
        /// Entfernt den Pfad; in dem die Datei liegt
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string Namensfilter(string name)
        {
            string s;
            string c = @"\";
            StringBuilder e = new StringBuilder();
            for (int i = name.Length - 1; i > 1; i--)
            {
                s = name.Substring(i, 1);
                if (s == c || s == "/")
                    return e.ToString(); ;
                e.Append(s);
            }
            return e.ToString();
        }
        /// <summary>
        /// Der Zeile wird an der Stelle ";" zerlegt und der neue wert wird aus genommen. Dies passiert je nach index.
        /// </summary>
        /// <param name="zeile"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string Zerlegen(string zeile, int index)
        {
            char[] KommaCharZeile = new char[] { ';' };
            return Zerlegen(zeile, KommaCharZeile, index);
        }

        public static string DatumZerlegen(string zeile, int index)
        {
            char[] KommaCharZeile = new char[] { '.' };
            return Zerlegen(zeile, KommaCharZeile, index);
        }

        public static string ZeitZerlegen(string zeile, int index)
        {
            char[] KommaCharZeile = new char[] { ':' };
            return Zerlegen(zeile, KommaCharZeile, index);
        }

        /// <summary>
        /// An index beyond the available fields throws IndexOutOfRangeException.
        /// </summary>
        private static string Zerlegen(string zeile, char[] splitchar, int index)
        {
            var test = zeile.Split(splitchar);
            return test[index];
        }

    }
}
