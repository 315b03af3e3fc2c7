using System;
using System.IO;
using System.Text;

namespace Prüfsumme
{
    public class Checksumme
    {
        /// <summary>
        /// Summiert den String messPlot auf und gibt die Checksumme zurück
        /// </summary>
        /// <param name="messPlot">der String mit den Messwerten</param>
        /// <returns>die beschriebene Checksumme</returns>
        private static string ChecksummeErstellen(string messPlot)
        {
            int i = 0;
            int r = 0;
            long zs = 0;
            // Blanks the stored checksum to ten zeros first, so the field's old value never enters
            // the sum and writing and checking hash the same text.
            ChecksummeErsetzen(ref messPlot, "0000000000");
            for (i = 0; i <= messPlot.Length - 1; i += 4)
            {
                // Each block of four characters forms one big-endian 32-bit word from the low byte
                // of each char, e.g. "AB" padded with zeros gives 0x41420000 = 1095892992.
                byte b = (byte)messPlot[i];
                byte b2;
                byte b3;
                byte b4;
                // A short final block is padded with zero bytes.
                if (i + 1 < messPlot.Length)
                {
                    b2 = (byte)messPlot[i + 1];
                    if (i + 2 < messPlot.Length)
                    {
                        b3 = (byte)messPlot[i + 2];
                        if (i + 3 < messPlot.Length)
                            b4 = (byte)messPlot[i + 3];
                        else
                            b4 = 0;
                    }
                    else
                    {
                        b3 = 0;
                        b4 = 0;
                    }
                }
                else
                {
                    b2 = 0;
                    b3 = 0;
                    b4 = 0;
                }
                r = (256 * (256 * (256 * b + b2) + b3) + b4);
                zs = zs + (uint)r;
                if (zs > 4294967296L)
                    zs -= 4294967296;
            }
            // Always ten digits, matching the ten characters ChecksummeHerausholen reads back.
            return zs.ToString("0000000000");
        }

        /// <summary>
        /// Holt den Inhalt für die Prüfsumme aus einem Trace 
        /// </summary>
        /// <param name="traceString">der String (normalerweise ein Trace) aus dem die Checksumme geholt wird</param>
        /// <returns>die Checksumme die im String enthalten ist</returns>
        private static string ChecksummeHerausholen(string traceString)
        {
            int n = traceString.IndexOf("CHECKSUM=");
            // A match at index 0 is ignored, since n must be greater than 0.
            if (n > 0)
            {
                // Takes the ten characters right after the first "=" that follows the first
                // "CHECKSUM=".
                n = traceString.IndexOf("=", n + 1) + 1;
                if (n > 0 && n + 10 <= traceString.Length)
                {
                    string Summe = traceString.Substring(n, 10);
                    if (Summe.Length == 10)
                        return Summe;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Ersetzt den Inhalt der Prüfsumme in einem gegebenen String mit einem neuen String
        /// </summary>
        /// <param name="traceData">der Trace, in dem die Zeichen ersetzt werden sollen</param>
        /// <param name="newValue">der neue String für die Checksumme</param>
        private static void ChecksummeErsetzen(ref string traceData, string newValue)
        {
            string checksum = "CHECKSUM";
            int chkConfig = traceData.IndexOf(checksum + "=");
            // Only a "CHECKSUM=" preceded by a control character, i.e. at the start of a line,
            // counts; other occurrences are skipped.
            while (chkConfig > 0)
            {
                if (traceData[chkConfig - 1] < 32)
                    break;
                chkConfig = traceData.IndexOf(checksum + "=", chkConfig + 1);
            }
            int n2 = 0;
            if (chkConfig > 0)
            {
                chkConfig = traceData.IndexOf("=", chkConfig + 1);
                // The value runs up to the next "\r", so lines must end in CR; without one the
                // text stays unchanged.
                n2 = traceData.IndexOf("\r", chkConfig);
                if (n2 > chkConfig)
                    traceData = traceData.Substring(0, chkConfig + 1) + newValue + traceData.Substring(n2);
            }
        }

        /// <summary>
        /// Diese Funktion überprüft die die Checksumme einer Datei
        /// </summary>
        /// <param name="filename">der Dateiname und ggf. Pfad der Datei, die überprüft werden soll</param>
        /// <returns>true wenn die prüfsumme korrekt ist, false wenn nicht</returns>
        public static bool ChecksummeÜberprüfen(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                // Code page 1252 maps each char to one byte; reading and writing must use the same
                // encoding or the sum changes.
                string traceString = System.IO.File.ReadAllText(filename, Encoding.GetEncoding(1252));
                string read = ChecksummeHerausholen(traceString);
                string calc = ChecksummeErstellen(traceString);
                // A file without a readable checksum field compares against an empty string and
                // fails.
                return (calc == read);
            }
            else
                return (false);
        }
        /// <summary>
        /// Diese Funktion erstellt die Checksumme einer Datei
        /// </summary>
        /// <param name="filename">der Dateiname und ggf. Pfad der Datei, deren Checksume erstellt werden soll</param>
        public static void ChecksummeInDateiErstellen(string filename)
        {
            // Unlike the check, a missing file throws here instead of returning.
            string traceString = File.ReadAllText(filename, Encoding.GetEncoding(1252));
            string calc = Checksumme.ChecksummeErstellen(traceString);
            ChecksummeErsetzen(ref traceString, calc);
            File.WriteAllText(filename, traceString, Encoding.GetEncoding(1252));
        }

    }
}
