// Stand-in for Rohde & Schwarz InstrumentView, of which 002 (ImportRSset) only calls
// "InstrumentView.exe -ConvertToCSV <file.set> <file.csv>" and then reads the CSV. The binary layout of
// a real .set file is the vendor's and not known here, so this stand-in converts a .set that holds the
// instrument's readings as text lines "key;value[;unit]" (as the importer reads them: numbers in de-DE,
// the points after a "Frequency [Hz]" or "Distance [m]" row): it writes them as that CSV with CRLF.
// Any other file: exit code 1 and no CSV.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace InstrumentView
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "-ConvertToCSV")
            {
                Console.Error.WriteLine("usage: InstrumentView -ConvertToCSV <file.set> <file.csv>");
                return 2;
            }
            string setDatei = args[1];
            string csvDatei = args[2];
            if (File.Exists(csvDatei))
            {
                File.Delete(csvDatei);
            }
            List<string> zeilen;
            if (!File.Exists(setDatei) || !Lesen(setDatei, out zeilen))
            {
                Console.Error.WriteLine("InstrumentView: " + setDatei + " is not a set file that can be converted");
                return 1;
            }
            using (var writer = new StreamWriter(csvDatei, false, new UTF8Encoding(false)))
            {
                writer.NewLine = "\r\n";
                foreach (string zeile in zeilen)
                {
                    writer.WriteLine(zeile);
                }
            }
            return 0;
        }

        /// <summary>
        /// The non-empty lines of the file; false when one of them is not "key;value" or no data header
        /// is there.
        /// </summary>
        private static bool Lesen(string datei, out List<string> zeilen)
        {
            zeilen = new List<string>();
            bool kopfGefunden = false;
            foreach (string zeile in File.ReadAllLines(datei))
            {
                string z = zeile.Trim();
                if (z.Length == 0)
                {
                    continue;
                }
                string[] felder = z.Split(';');
                if (felder.Length < 2 || felder[0].Length == 0 || z.IndexOf('\0') >= 0)
                {
                    return false;
                }
                if (felder[0] == "Frequency [Hz]" || felder[0] == "Distance [m]")
                {
                    kopfGefunden = true;
                }
                zeilen.Add(z);
            }
            return kopfGefunden;
        }
    }
}
