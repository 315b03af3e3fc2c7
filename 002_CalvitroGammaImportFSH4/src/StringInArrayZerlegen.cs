/*
 * Splits the converted CSV text into lines at every carriage return and line feed and drops empty
 * lines, so "a\r\n\r\nb" gives just "a" and "b".
 */
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Gamma.ImportFSH4
{
    static class StringInArrayZerlegen
    {
        /// <summary>
        /// Zerlegt den ganzen String in einzelne zeilen und packt sie in eine Stingliste
        /// </summary>
        /// <param name="traceString"></param>
        /// <returns></returns>
        public static List<string> Zerlegen(string traceString)
        {
            StringBuilder s = new StringBuilder();
            byte _lineFeed = 0x0A;
            byte _carriageReturn = 0x0D;
            List<string> zeilen = new List<string>();

            foreach (var c in traceString)
            {
                // Each char is compared with the byte constants by numeric value.
                if ((c == _lineFeed) || (c == _carriageReturn))
                {
                    if (s.Length > 0)
                        zeilen.Add(s.ToString());
                    s.Clear();
                }
                else
                    s.Append(c);
            }
            // A last line without a line break is kept.
            if (s.Length > 0)
                zeilen.Add(s.ToString());
            return zeilen;
        }
    }
}
