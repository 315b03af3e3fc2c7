/*
 * Prints a whole document or a single Datensatz through Controller.Instance.Print. Both use a
 * theme set by ExportImmerHell, and a document can be printed sorted by name.
 */
using System.Collections.Generic;
using System.IO;

namespace Calvitro.Gamma
{
    internal static class DokumentPrint
    {
        public static void DoDokument(Dokument dokument, PrinterSelection printerSelection)
        {
            IEnumerable<Datensatz> datensätze = dokument.Datensätze;
            
            if(Calvitro.Gamma.Properties.Settings.Default.DruckerSortiert) {
                // The sort works on a copy, so the document's own order stays unchanged.
                var newList = new List<Datensatz>(dokument.Datensätze);

                // string.Compare is culture-sensitive, and a null name sorts before every other
                // name.
                newList.Sort((x, y) => string.Compare(x.Name, y.Name));
                datensätze = newList;
            }

            // The extension is stripped, e.g. "Messung.xyz" becomes "Messung"; a single Datensatz
            // below keeps its name as it is.
            var fileName = Path.GetFileNameWithoutExtension(dokument.Name);
            Controller.Instance.Print(datensätze, fileName, printerSelection, new ThemeDark(!Calvitro.Gamma.Properties.Settings.Default.ExportImmerHell));
        }
        public static void DoDatensatz(Datensatz datensatz, PrinterSelection printerSelection)
        {
            var fileName = datensatz.Name;
      
            Controller.Instance.Print(new []{ datensatz }, fileName, printerSelection, new ThemeDark(!Calvitro.Gamma.Properties.Settings.Default.ExportImmerHell));
        }
    }
}
