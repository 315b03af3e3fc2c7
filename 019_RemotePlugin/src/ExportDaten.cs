/*
 * Holds the export state that is kept between exports: the document being built, the last file
 * name and the backup path.
 */
using Calvitro.Gamma;

namespace Remote_Plugin
{
    public class ExportDaten
    {
        public Dokument ExportDokument;
        public Datensatz ExportDatensatz;
        public string AlterDateiName = "";
        public string Backuppfad = "";
        public ExportDaten()
        {
            ExportDokument = new Dokument();
        }
    }
}
