/*
 * Drives one export of the current measurement and returns the backup path for the caller to pass
 * in next time.
 */
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Serialization.Data;
using Calvitro.Serializer;
using Calvitro;
using ZendazaControls;
using System;
using System.IO;
using System.IO.Compression;
using ThemeDark = Calvitro.Gamma.ThemeDark;
using LoadMapper = Calvitro.Gamma.DataSerialization.LoadMapper;
using SaveMapper = Calvitro.Gamma.DataSerialization.SaveMapper;


namespace Remote_Plugin
{
    static class Exportieren
    {
        /// <summary>
        /// Returns the unchanged path while the worker is busy, when calibration is off, or when a
        /// hold has already been exported once. During a hold (no running measurement), the first
        /// export sets HoldSaveAbbruch, and it is reset only if the dialog reports Abbruch. After a
        /// successful export the file is written, the backup is saved when a path exists, and the
        /// mode counter is incremented.
        /// </summary>
        public static string MessungExport(BackgroundService backgroundService, AnzeigeStatus anzeigeBoolwerte, Data data, ExportMessungenZähler exportDatenZähler, ExportDaten exportDaten, MarkerLimit markerLimit, Messkurven messkurven, ThemeDark systemFarben, string backuppfad)
        {
            if (backgroundService.BitteWarten)
                return backuppfad;

            if (!data.KalOn) return backuppfad;
            if (anzeigeBoolwerte.HoldSaveAbbruch)
            {
                MyMessageBox holdBox = new MyMessageBox(GlobalTranslatorService.Translate("Bei Hold ist nur ein Export zulässig"))
                {
                    FarbeFestlegen = systemFarben
                };
                holdBox.MyFontSize(20);
                holdBox.ShowDialog();
                return backuppfad;
            }
            if (!anzeigeBoolwerte.MessungLäuft)
            {
                anzeigeBoolwerte.HoldSaveAbbruch = true;
            }
            string name = "";

            Export export = new Export(exportDatenZähler, exportDaten, systemFarben);
            export.Backuppfad = backuppfad;
            export.ShowDialog();
            backuppfad = export.Backuppfad;
            name = export.DateiName;
            if (export.Abbruch)
            {
                anzeigeBoolwerte.HoldSaveAbbruch = false;
                return backuppfad;
            }
            

            exportDaten.AlterDateiName = name;
            // An empty dialog path keeps the backup path already stored in exportDaten.
            if(export.Backuppfad != "")
            exportDaten.Backuppfad = export.Backuppfad;

            MessungExportieren.Export(data, markerLimit, messkurven, name,exportDaten, anzeigeBoolwerte);
            if (exportDaten.Backuppfad != "")    // backuppfad                
                 BackupSpeichern(exportDaten);

            exportDatenZähler.MessungenZählen(data.Enums);
            return backuppfad;
        }
        /// <summary>
        /// Transforms the document with SaveMapper, then serializes it through BinaryFormatter into
        /// a Deflate stream. File.Create replaces any existing file. Failures are shown with the
        /// full exception text and are not passed on.
        /// </summary>
        private static void BackupSpeichern(ExportDaten exportDaten)
        {
            try
            {

                SaveMapper mapper = new SaveMapper();
                SerialDokument serialerDokument = mapper.Transform(exportDaten.ExportDokument);

                //Speichern
                using (FileStream fileStream = File.Create(exportDaten.Backuppfad))
                {
                    using (DeflateStream compressStream = new DeflateStream(fileStream, CompressionMode.Compress))
                    {
                        BinaryFormatter.Serialize(compressStream, serialerDokument); // Komprimieren
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessageBox messageBox = new MyMessageBox(ex.ToString());
                messageBox.ShowDialog();
                return;
            }
        }
    }
}
