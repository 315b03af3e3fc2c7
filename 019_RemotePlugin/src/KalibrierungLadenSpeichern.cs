using Calvitro.Gamma;
using Remote_Plugin.Properties;

namespace Remote_Plugin
{
    /// <summary>
    /// The Speichern and Laden buttons of the calibration: a dialog chooses the setup, the worker
    /// then stores or recalls it (BackgroundService.KalSpeichernAsync / KalLadenAsync); a loaded
    /// setup comes back through CalKomplettGelesen.
    /// </summary>
    internal static class KalibrierungLadenSpeichern
    {
        public static void Speichern(Data data, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, BackgroundService backgroundService, MarkerLimit markerLimit, ThemeDark systemFarben)
        {
            if (backgroundService.BitteWarten)
            {
                return;
            }
            ICalIO dialog = DialogErstellen(data, messgeräteTypEnum, backgroundService, systemFarben, true);
            dialog.ShowDialog();
            if (!dialog.GetDialogResoult())
            {
                return;
            }
            if (dialog is HDDFile)
            {
                Settings.Default.KalSpeichernPfad = dialog.PfadRückgabeFürSettingsSpeicherung();
                Settings.Default.Save();
            }
            backgroundService.KalSpeichernAsync(dialog.GetFilename(), data, markerLimit);
        }

        public static void Laden(Data data, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, BackgroundService backgroundService, ThemeDark systemFarben)
        {
            if (backgroundService.BitteWarten)
            {
                return;
            }
            ICalIO dialog = DialogErstellen(data, messgeräteTypEnum, backgroundService, systemFarben, false);
            dialog.ShowDialog();
            if (!dialog.GetDialogResoult())
            {
                return;
            }
            if (dialog is HDDFile)
            {
                Settings.Default.KalLadenPfad = dialog.PfadRückgabeFürSettingsSpeicherung();
                Settings.Default.Save();
            }
            backgroundService.KalLadenAsync(data, dialog.GetFilename());
        }

        /// <summary>
        /// The S331E keeps its setups in its own memory (S331ESetupIO lists them), except the
        /// transmission calibration, which is a .ctm file on this PC. The MS46121 recalls channel
        /// states from files, a transmission state is a file ending in "cha"; the first filter is the
        /// extension a saved file gets. The simulator stores nothing, it gets the file dialog as well.
        /// </summary>
        private static ICalIO DialogErstellen(Data data, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, BackgroundService backgroundService, ThemeDark systemFarben, bool speichern)
        {
            bool transmission = data.Enums.MessModus == MessmodusEnums.Modus.Transmission;
            if (messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.S331E && !transmission)
            {
                S331ESetupIO setupIO = new S331ESetupIO(systemFarben, backgroundService);
                setupIO.Speichern = speichern;
                return setupIO;
            }
            HDDFile datei = new HDDFile(systemFarben);
            datei.LoadJaNein = !speichern;
            if (messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.S331E)
            {
                datei.Filter = new string[] { "*.ctm" };
            }
            else if (messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.MS46121)
            {
                datei.Filter = transmission ? new string[] { "*.cha", "*.chx" } : new string[] { "*.chx", "*.cha" };
            }
            datei.PfadMitDateinameFürSettingsSpeicherung = speichern ? Settings.Default.KalSpeichernPfad : Settings.Default.KalLadenPfad;
            datei.FarbeSetzen(systemFarben);
            return datei;
        }
    }
}
