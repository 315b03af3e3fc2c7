using Calvitro.Gamma;

namespace Remote_Plugin
{
    /// <summary>
    /// F1 und F2 müssen für die Kalibrierung mit den Backupwerten zugewiesen werden
    /// </summary>
    static class RtlClVswrF1F2Zuweisen
    {
        /// <summary>
        /// F1 und F2 müssen für die Kalibrierung mit den Backupwerten zugewiesen werden
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settingsBackup"></param>
        public static void Zuweisen(Data data, Backup settingsBackup)
        {
            //wenn backupliste leer dann mache nichts
            if (settingsBackup.m_backupListe.Count == 0)
            {
                return;
            }

            //RTL, VSWR und CL müssen mit den zugewiesenen F1 und F2 überschrieben werden
            if (data.Enums.MessModus == MessmodusEnums.Modus.CL
                || data.Enums.MessModus == MessmodusEnums.Modus.VSWR
                || data.Enums.MessModus == MessmodusEnums.Modus.RTL)
            {
                settingsBackup.m_backupListe[3].F1 = data.F1;
                settingsBackup.m_backupListe[3].F2 = data.F2;
                settingsBackup.m_backupListe[4].F1 = data.F1;
                settingsBackup.m_backupListe[4].F2 = data.F2;
                settingsBackup.m_backupListe[5].F1 = data.F1;
                settingsBackup.m_backupListe[5].F2 = data.F2;
            }
        }
    }
}
