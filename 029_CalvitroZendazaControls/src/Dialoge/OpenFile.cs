using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ZendazaControls
{
    /// <summary>
    /// Lets the user pick one or more files. Pfad is their folder, Dateinamen their names without
    /// the folder.
    /// </summary>
    public class OpenFile
    {
        private List<string> m_dateinamen = new List<string>();

        public OpenFile()
        {
            Pfad = string.Empty;
        }

        /// <summary>
        /// Patterns such as "*.neuro".
        /// </summary>
        public string[] Filter { get; set; }

        /// <summary>
        /// Set to the last used path before ShowDialog; after OK it holds the first chosen file.
        /// </summary>
        public string PfadMitDateinameFürSettingsSpeicherung { get; set; }

        public bool? DialogResult { get; private set; }

        public string Pfad { get; private set; }

        public string DateiName
        {
            get { return m_dateinamen.Count > 0 ? m_dateinamen[0] : string.Empty; }
        }

        public List<string> Dateinamen
        {
            get { return m_dateinamen; }
        }

        public bool? ShowDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = DateiDialogHelfer.FilterText(Filter, true);
                dialog.InitialDirectory = DateiDialogHelfer.Ordner(PfadMitDateinameFürSettingsSpeicherung);
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    DialogResult = false;
                    return DialogResult;
                }
                m_dateinamen = new List<string>();
                foreach (string datei in dialog.FileNames)
                {
                    m_dateinamen.Add(Path.GetFileName(datei));
                }
                Pfad = Path.GetDirectoryName(dialog.FileName);
                PfadMitDateinameFürSettingsSpeicherung = dialog.FileName;
                DialogResult = true;
                return DialogResult;
            }
        }
    }
}
