using System;
using System.Windows.Forms;

namespace ZendazaControls
{
    /// <summary>
    /// Lets the user choose the file to save to. Pfad is the full file name, DateiEndung the chosen
    /// filter pattern.
    /// </summary>
    public class SaveFile
    {
        public SaveFile()
        {
            Pfad = string.Empty;
        }

        /// <summary>
        /// Patterns such as "*.pdf"; each is one choice in the dialog.
        /// </summary>
        public string[] Filter { get; set; }

        /// <summary>
        /// The pattern chosen before ShowDialog and the one chosen in the dialog after it.
        /// </summary>
        public string DateiEndung { get; set; }

        /// <summary>
        /// Set to the last used path before ShowDialog; after OK it holds the chosen file.
        /// </summary>
        public string PfadMitDateinameFürSettingsSpeicherung { get; set; }

        public bool? DialogResult { get; private set; }

        public string Pfad { get; private set; }

        public bool? ShowDialog()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = DateiDialogHelfer.FilterText(Filter, false);
                dialog.AddExtension = true;
                dialog.InitialDirectory = DateiDialogHelfer.Ordner(PfadMitDateinameFürSettingsSpeicherung);
                if (Filter != null && DateiEndung != null)
                {
                    int index = Array.IndexOf(Filter, DateiEndung);
                    if (index >= 0)
                    {
                        dialog.FilterIndex = index + 1;
                    }
                }
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    DialogResult = false;
                    return DialogResult;
                }
                Pfad = dialog.FileName;
                if (Filter != null && dialog.FilterIndex >= 1 && dialog.FilterIndex <= Filter.Length)
                {
                    DateiEndung = Filter[dialog.FilterIndex - 1];
                }
                PfadMitDateinameFürSettingsSpeicherung = dialog.FileName;
                DialogResult = true;
                return DialogResult;
            }
        }
    }
}
