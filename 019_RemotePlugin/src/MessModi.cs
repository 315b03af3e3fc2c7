/*
 * Switches the instrument to a chosen measurement mode from the UI. The mode-specific switch in
 * MessmodusAuswahl runs between a backup read and a backup restore, and the measurement parameters
 * are then pushed to the window.
 */
using System.Windows;

namespace Remote_Plugin
{
    internal static class MessModi
    {

        /// <summary>
        /// Every mode is selected with Sicherheitsabfrage.Abfragen.Ja, so a real change always asks
        /// the user first. If the mode is already active or the user cancels, the MessmodusAuswahl
        /// call returns early, but Setzen and MessparameterSetzen below still run. A mode value
        /// with no case here skips the switch but still gets the backup and parameter steps.
        /// </summary>
        public static void auswählen(Window window, Data data, MarkerLimit markerLimit, Backup settingsBackup, BackgroundService backgroundService, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, MessmodusEnums.Modus modus, Calvitro.Gamma.ThemeDark systemfarben)
        {
            // The settings of the old mode are stored before the switch, those of the new mode set
            // back after it.
            settingsBackup.Lesen(data, settingsBackup, markerLimit);
            switch (modus)
            {
                case MessmodusEnums.Modus.DTF:
                    MessmodusAuswahl.DTF(data, markerLimit, window, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
                case MessmodusEnums.Modus.RTL:
                    MessmodusAuswahl.RTL(data, markerLimit, window, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
                case MessmodusEnums.Modus.VSWR:
                    MessmodusAuswahl.VSWR(data, markerLimit, window, markerLimit.LimitDaten, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
                case MessmodusEnums.Modus.CL:
                    // CL refreshes the visible parameter fields before switching, while data still
                    // holds the old mode.
                    ParameterEinAusblenden.Do(window, data, messgeräteTypEnum);
                    MessmodusAuswahl.CL(data, markerLimit, window, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
                case MessmodusEnums.Modus.Time:
                    MessmodusAuswahl.Time(data, markerLimit, window, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
                case MessmodusEnums.Modus.Transmission:
                    MessmodusAuswahl.Transmission(data, markerLimit, window, Sicherheitsabfrage.Abfragen.Ja, systemfarben, messgeräteTypEnum);
                    break;
            }
            settingsBackup.Setzen(data, settingsBackup, markerLimit, backgroundService);
            window.MessparameterSetzen(messgeräteTypEnum);
        }
    }
}
