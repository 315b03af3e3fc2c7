/*
 * Keeps a shared list of file importers and runs the open-file workflow with them. Importieren
 * builds the dialog filter from the importers' extensions and loads every chosen file into one new
 * document through LadeOhneFilter. It then stamps the operator name on the traces and hands the
 * document to the controller. LadeOhneFilter tries the importers in priority order and stops at
 * the first that reports success. Importers must be added to Importe beforehand, because
 * GetImporte only sorts and copies that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using ZendazaControls;
using Calvitro.Gamma.Drawings;

namespace Calvitro.Gamma
{
    static class Import
    {
        static List<IImport> m_importe = new List<IImport>();

        /// <summary>
        /// Exposes the live list rather than a copy, so callers register importers by adding to it.
        /// </summary>
        public static List<IImport> Importe { get { return m_importe; } }

        static int CompareIImports(IImport x, IImport y)
        {
            // A lower Priorität sorts first, so an importer with 1 is tried before one with 5.
            return x.Priorität - y.Priorität;
        }

        public static void Importieren()
        {
            IImport[] importe = GetImporte();

            List<String> filter = new List<string>();

            foreach (IImport import in importe)
            {
                foreach (string endung in import.Endungen)
                {
                    // Two importers sharing an extension yield a single filter entry, such as
                    // "*.csv" once.
                    if (!filter.Contains("*." + endung))
                        filter.Add("*." + endung);
                }
            }

            String[] filter2 = filter.ToArray();

            OpenFile fileDialog = new OpenFile();

            fileDialog.Filter = filter2;
            fileDialog.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;
            fileDialog.ShowDialog();

            
            if (fileDialog.DialogResult != true)
                return;

            Properties.Settings.Default.LetzterOpenSavePfad = fileDialog.PfadMitDateinameFürSettingsSpeicherung;
            Properties.Settings.Default.Save();

            Dokument dokument = new Dokument();
            String operatorName = "";
            if (Properties.Settings.Default.OperatorEingabefenster)
            {
                Operator operatorForm = new Operator();
                operatorForm.ShowDialog();
                operatorName = operatorForm.OperatorName;
            }

            List<string> dateinamen = fileDialog.Dateinamen;

            string ordner = fileDialog.Pfad;

            // The dialog returns bare names, and each one becomes a full path by joining it to the
            // folder.
            for (Int32 i =0; i< dateinamen.Count; i++)
            {
                dateinamen[i] = ordner + Path.DirectorySeparatorChar + dateinamen[i];
            }
              
            foreach (String datei in dateinamen.ToArray())
            {
                try
                {
                    String endung = Path.GetExtension(datei);
                    String name = Path.GetFileNameWithoutExtension(
                    datei);

                    LadeOhneFilter(importe, dokument, datei, endung, name);

                    // The whole document is walked after each file, so every trace loaded so far
                    // ends up with the operator name. That name is empty when the operator window
                    // is switched off.
                    foreach (Datensatz datensatz in dokument.Datensätze)
                        foreach (Trace trace in datensatz.Traces)
                            trace.Operator = operatorName;
                }
                catch(Exception)//Datei konnte nicht geladen werden
                {
                }
            }
            Properties.Settings.Default.Save();
            

            // Reached even when every file failed, since per-file errors are swallowed above, so
            // the document is added anyway.
            Controller.Instance.DokumentsAdd(dokument);
        }


        public static IImport[] GetImporte()
        {
            m_importe.Sort(new Comparison<IImport>(CompareIImports));
            return m_importe.ToArray();
        }

        public static void LadeOhneFilter(IImport[] importe, Dokument dokument, String datei, String endung, String name)
        {
            StringBuilder sb = new StringBuilder();
            Boolean imported = false;
            foreach (IImport import in importe )
            {
                foreach (String fileEnding in import.Endungen)
                {
                    // Path.GetExtension includes the dot, hence the prepended '.'. The match
                    // ignores case, so "x.CSV" matches the ending "csv".
                    if (String.Equals(endung, '.' + fileEnding, StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            imported = import.Importieren(datei, dokument, name);
                            // An importer that returns false lets the next matching importer try
                            // the same file.
                            if (imported)
                                break;
                        }
                        catch (Exception e)
                        {
                            // Each failing importer adds a block of its name, its message and any
                            // inner message.
                            if (sb.Length > 0)
                                sb.Append('\n');
                            sb.Append(import.Name);
                            sb.Append(":\n\t");
                            sb.Append(e.Message);
                            if (e.InnerException != null)
                            {
                                sb.Append("\n\t\t");
                                sb.Append(e.InnerException.Message);
                            }
                        }
                    }
                }
                if (imported)
                    break;
            }
            // Thrown only when nothing succeeded and at least one importer failed. With no
            // matching importer, or only false results, the method returns quietly.
            if (!imported && sb.Length > 0)
                throw new Exception(sb.ToString());
        }
    }
}
