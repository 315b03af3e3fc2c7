/*
 * Reads the whole file into memory once and decodes it into lines only to look at the header. It
 * then passes the same MemoryStream to the chosen reader. A file that is empty or has an
 * unrecognised first line gives false, so the caller can try other importers.
 */
using System.Collections.Generic;
using System.IO;
using ZeichenKettenZerlegen;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Recognises a .dat file by its first line and hands it to the reader of that version: GRAPH 3.x to
    /// ImportHHST658S251, GRAPH 4.1 to ImportHHST661SneueGeräte when the file holds a "6.61" line
    /// (the newer devices) and otherwise to ImportHHST661alteGeräte, GRAPH 5.0/5.7/6.0 to ImportLstXML5xx.
    /// </summary>
    class ImportDAT : IImport
    {
        public bool Importieren(string datei, Dokument dokument, string name)
        {
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(datei));
            // EncoderStringDat41 sets Position to 0 before and after reading, so every reader
            // below gets the stream from its start.
            List<string> zeilen = DatEntschlüsseln.EncoderStringDat41(stream);
            // An empty file returns false here, before zeilen[0] is indexed.
            if (zeilen.Count == 0)
            {
                return false;
            }
            switch (DatTyp(zeilen[0]))
            {
                case DatTypEnum.Dattyp.Graph3x:
                    return new ImportHHST658S251().Importieren(stream, dokument, name);
                case DatTypEnum.Dattyp.Graph41:
                    // List.Contains compares whole lines, so only a line that is exactly "6.61"
                    // selects the newer-device reader; "6.61 " or "V6.61" does not.
                    if (zeilen.Contains("6.61"))
                    {
                        return new ImportHHST661SneueGeräte().Importieren(stream, dokument, name);
                    }
                    return new ImportHHST661alteGeräte().Importieren(stream, dokument, name);
                case DatTypEnum.Dattyp.Graph50:
                case DatTypEnum.Dattyp.Graph57:
                case DatTypEnum.Dattyp.Graph60:
                    // Throws when the file is not of this format.
                    new ImportLstXML5xx().Importieren(stream, dokument, name, DatTyp(zeilen[0]));
                    // Success is assumed here because ImportLstXML5xx reports failure by throwing,
                    // not by a return value.
                    return true;
            }
            return false;
        }

        private static DatTypEnum.Dattyp DatTyp(string ersteZeile)
        {
            // Only the first entry of the split header is compared, after Trim. For example,
            // "GRAPH 5.7" gives Graph57. Any version not listed falls through to Unbekannt.
            switch (Zerlegen.ZeichenketteInListeZerlegen(ersteZeile)[0].Trim())
            {
                case "GRAPH 3.9":
                case "GRAPH 3.19":
                case "GRAPH 3.8":
                case "GRAPH 3.08":
                case "GRAPH 3.04":
                    return DatTypEnum.Dattyp.Graph3x;
                case "GRAPH 4.1":
                    return DatTypEnum.Dattyp.Graph41;
                case "GRAPH 5.0":
                    return DatTypEnum.Dattyp.Graph50;
                case "GRAPH 5.7":
                    return DatTypEnum.Dattyp.Graph57;
                case "GRAPH 6.0":
                    return DatTypEnum.Dattyp.Graph60;
            }
            return DatTypEnum.Dattyp.Unbekannt;
        }

        public string[] Endungen
        {
            get { return new string[] { "dat" }; }
        }

        public string Name
        {
            get { return "DAT"; }
        }

        public int Priorität
        {
            get { return 18; }
        }
    }
}
