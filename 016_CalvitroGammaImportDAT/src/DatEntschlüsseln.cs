using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Turns the bytes of a .dat file into its text lines (cp1252; CR, LF or CR LF end a line; empty
    /// lines are kept, as the readers address the lines by their number).
    /// </summary>
    static class DatEntschlüsseln
    {
        public static List<string> EncoderStringDat41(MemoryStream datei)
        {
            List<string> zeilen = new List<string>();
            datei.Position = 0;
            using (StreamReader reader = new StreamReader(datei, Encoding.GetEncoding(1252), false, 1024, true))
            {
                string zeile;
                while ((zeile = reader.ReadLine()) != null)
                {
                    zeilen.Add(zeile);
                }
            }
            datei.Position = 0;
            return zeilen;
        }
    }
}
