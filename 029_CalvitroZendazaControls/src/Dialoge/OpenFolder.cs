using System.IO;
using System.Windows.Forms;

namespace ZendazaControls
{
    /// <summary>
    /// Lets the user pick a folder. It starts in RootFolder when that exists, else in the folder of
    /// the stored path.
    /// </summary>
    public class OpenFolder
    {
        public OpenFolder()
        {
            SelectedPath = string.Empty;
        }

        public string RootFolder { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Set to the last used path before ShowDialog; after OK it holds the chosen folder.
        /// </summary>
        public string PfadMitDateinameFürSettingsSpeicherung { get; set; }

        public bool? DialogResult { get; private set; }

        public string SelectedPath { get; private set; }

        public bool? ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title ?? string.Empty;
                string start = !string.IsNullOrEmpty(RootFolder) && Directory.Exists(RootFolder)
                    ? RootFolder
                    : DateiDialogHelfer.Ordner(PfadMitDateinameFürSettingsSpeicherung);
                if (start != null)
                {
                    dialog.SelectedPath = start;
                }
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    DialogResult = false;
                    return DialogResult;
                }
                SelectedPath = dialog.SelectedPath;
                PfadMitDateinameFürSettingsSpeicherung = dialog.SelectedPath;
                DialogResult = true;
                return DialogResult;
            }
        }
    }
}
