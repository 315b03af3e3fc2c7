/*
 * Exports each given trace as its own image file in one folder. The configuration dialog is shown
 * modally first. Its width and height, together with the format stored in settings, then drive one
 * DatensatzSaveAsPicture.Speichern call per trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Calvitro.Gamma;

namespace Calvitro.Gamma.ExportBitmap
{
    public enum BitmapExportTyp
    {
        JPG = 1,
        GIF = 2,
        EMF = 3,
        PNG = 4,
        TIFF = 5,
        WMF = 6,
        BMP = 7
    }

    class ExportBitmaps : IExport
    {
        static IApplication m_application;

        public string Name => Calvitro.GlobalTranslatorService.Translate("Export als Bild", "", "de");
        public int Priorität => 10;

        public void Exportieren(string folder, IEnumerable<Trace> traces)
        {
            var bitMappDialog = new ExportKonfiguration();
            bitMappDialog.ShowDialog();

            int exportBreite = bitMappDialog.ExportBreite;
            int exportHöhe = bitMappDialog.ExportHöhe;
            // The format is read from settings, which the dialog's button writes. If the dialog
            // was closed another way, its sizes stay 0 and Speichern writes no file.
            BitmapExportTyp bitmapTyp =
                (BitmapExportTyp)Enum.ToObject(typeof(BitmapExportTyp), Properties.Settings.Default.BitMappTyp);

            foreach (var trace in traces)
            {
                // Removes the characters \ / : * ? " < > | from the trace name, so "A/B:1" becomes
                // "AB1".
                string validFileName = Regex.Replace(trace.Name, "[\\\\/:*?\"<>|]", string.Empty);
                string fileName = folder + Path.DirectorySeparatorChar + validFileName;
                // Each trace is cloned into a fresh Datensatz with its own Dokument, so the image
                // shows only that trace.
                var datensatz = new Gamma.Datensatz(new Dokument());
                datensatz.Traces.Add(trace.Clone(datensatz, new Dictionary<Marker, Marker>()));

                DatensatzSaveAsPicture.Speichern(
                    fileName,
                    exportBreite,
                    exportHöhe,
                    bitmapTyp, datensatz,
                    trace);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
