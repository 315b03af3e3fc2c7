using System.Collections.Generic;

namespace Calvitro.Gamma.ImportFSH4
{
    static class Maßeinheit
    {
        /// <summary>
        /// Liest die Maßeinheit der Messung aus der Zeile Range aus.
        /// </summary>
        /// <param name="zeilen"></param>
        /// <returns></returns>
        public static string Auslesen(List<string> zeilen)
        {

            foreach (var s in zeilen)
            {
                string unit = "";
                if (StringZerlegen.Zerlegen(s, 0) == "Range")
                {
                    unit = StringZerlegen.Zerlegen(s, 2);
                    return unit;
                }
            }
            return "";

        }

    }
}
