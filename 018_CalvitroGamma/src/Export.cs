/*
 * Exports all traces of a document. It gathers the traces of every dataset and recolours them for
 * export. Unless in demo mode, it then asks for a target folder and stores that folder in the
 * settings. It lets the user pick one of the registered exporters, sorted by priority, and hands
 * that exporter the folder and the traces. It also builds file names that don't collide with
 * existing files.
 */
using Calvitro.Gamma.Drawings;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.IO;

namespace Calvitro.Gamma
{
    static class Export
    {
        /// <summary>
        /// Registered exporters. The list is shared and is sorted in place each time an export
        /// starts.
        /// </summary>
        public static List<IExport> Exporte { get { return m_exporte; } }

        private static List<IExport> m_exporte = new List<IExport>();

        /// <summary>
        /// Sorts by ascending Priorität, so lower values are listed first.
        /// </summary>
        private static int CompareIExports(IExport x, IExport y)
        {
            return x.Priorität - y.Priorität;
        }
        public static void Exportieren(Dokument dokument)
        {
            List<Trace> traces = new List<Trace>();

            foreach (var item in dokument.Datensätze)
            {
                traces.AddRange(item.Traces);
            }

            //color manager to export for darkmode
            traces = ColorManagerFürExport.TracesUmfärben(traces,
                new ThemeDark(!Gamma.Properties.Settings.Default.ExportImmerHell),
                Gamma.Properties.Settings.Default.ExportImmerHell);

            // In demo mode the export stops after recolouring, with a message; no dialog opens and
            // nothing is written.
            if (Controller.Instance.IsDemoMode)
            {
                MyMessageBox meMyMessageBox = new MyMessageBox(GlobalTranslatorService.Translate("Steht im Demo Mode nicht zur Verfügung", "", "de"));
                meMyMessageBox.ShowDialog();

                return;
            }

            IExport[] exporte = GetExporte();
            OpenFolder folderBrowserDialog = new OpenFolder();
            folderBrowserDialog.PfadMitDateinameFürSettingsSpeicherung = Gamma.Properties.Settings.Default.LetzterOpenSavePfad;

            folderBrowserDialog.ShowDialog();

            if (folderBrowserDialog.DialogResult != true)
            {
                return;
            }
            // The path is only stored when the folder dialog was confirmed.
            Gamma.Properties.Settings.Default.LetzterOpenSavePfad = folderBrowserDialog.PfadMitDateinameFürSettingsSpeicherung;
            Gamma.Properties.Settings.Default.Save();

            ExportAuswählen exportAuswählen = new ExportAuswählen(exporte);

            exportAuswählen.ShowDialog();

            if (exportAuswählen.DialogResult == true)
            {
                if (exportAuswählen.SelectedExport != null)
                {
                    exportAuswählen.SelectedExport.Exportieren(folderBrowserDialog.SelectedPath, traces);
                }
            }
        }

        private static IExport[] GetExporte()
        {
            m_exporte.Sort(CompareIExports);
            return m_exporte.ToArray();
        }

        /// <summary>
        /// Tries file, then file_1, file_2 and so on until no such file exists in folder. With
        /// trace.csv and trace_1.csv present, folder "out", file "trace" and endung "csv" give
        /// out/trace_2.csv, using the platform separator.
        /// </summary>
        public static string GetEindeutigenNamen(string folder, string file, string endung)
        {
            int index = 0;
            string filename;
            do
            {
                filename = string.Format("{0}{3}{1}{2}.{4}", folder, file, index == 0 ? "" : "_" + index, Path.DirectorySeparatorChar, endung);
                index++;
            }
            while (File.Exists(filename));

            return filename;
        }
    }
}
