/*
 * Moves the function key assignments F1 to F8, the backup path and the two calibration paths
 * between a SystemSettingsContainer and the application's user settings. Speichern reads from the
 * settings into the container. Laden writes the container's values into the settings and persists
 * them with Save().
 */
namespace Remote_Plugin
{
    internal static class FunktionsTastenSpeicherManager
    {
        /// <summary>
        /// Fills the given container in place and returns the same instance, so the caller can pass
        /// it on directly.
        /// </summary>
        public static SystemSettingsContainer Speichern(SystemSettingsContainer funktionsTastenContainer)
        {
            funktionsTastenContainer.F1 = Properties.Settings.Default.F1;
            funktionsTastenContainer.F2 = Properties.Settings.Default.F2;
            funktionsTastenContainer.F3 = Properties.Settings.Default.F3;
            funktionsTastenContainer.F4 = Properties.Settings.Default.F4;
            funktionsTastenContainer.F5 = Properties.Settings.Default.F5;
            funktionsTastenContainer.F6 = Properties.Settings.Default.F6;
            funktionsTastenContainer.F7 = Properties.Settings.Default.F7;
            funktionsTastenContainer.F8 = Properties.Settings.Default.F8;
            funktionsTastenContainer.BackupPfad = Properties.Settings.Default.BackupPfad;
            funktionsTastenContainer.KalLaden = Properties.Settings.Default.KalLadenPfad;
            funktionsTastenContainer.KalSpeichern = Properties.Settings.Default.KalSpeichernPfad;
            return funktionsTastenContainer;
        }

        public static void Laden(SystemSettingsContainer funktionsTastenContainer)
        {
            // A null container leaves the settings and the saved file unchanged.
            if (funktionsTastenContainer == null)
            {
                return;
            }

            Properties.Settings.Default.F1 = funktionsTastenContainer.F1;
            Properties.Settings.Default.F2 = funktionsTastenContainer.F2;
            Properties.Settings.Default.F3 = funktionsTastenContainer.F3;
            Properties.Settings.Default.F4 = funktionsTastenContainer.F4;
            Properties.Settings.Default.F5 = funktionsTastenContainer.F5;
            Properties.Settings.Default.F6 = funktionsTastenContainer.F6;
            Properties.Settings.Default.F7 = funktionsTastenContainer.F7;
            Properties.Settings.Default.F8 = funktionsTastenContainer.F8;
            Properties.Settings.Default.BackupPfad = funktionsTastenContainer.BackupPfad;
            Properties.Settings.Default.KalLadenPfad = funktionsTastenContainer.KalLaden;
            Properties.Settings.Default.KalSpeichernPfad = funktionsTastenContainer.KalSpeichern;
            // Without this call the assigned values would only last for the current run.
            Properties.Settings.Default.Save();
        }
    }
}
