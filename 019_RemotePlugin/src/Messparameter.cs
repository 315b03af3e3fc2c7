/*
 * Pushes the current measurement settings to the background service and adjusts the window for the
 * active mode. Outside CL it first zeroes CLMittelungF1 and CLMittelungF2, then sends the
 * measurement data. It then refreshes the parameter fields and sends the parameters; in DTF, Time
 * and CL it fills in default Verk and D2 first.
 */
namespace Remote_Plugin
{
    public static class Messparameter
    {
        public static void MessparameterSetzen(Data data, MarkerLimit markerLimit, Window window, BackgroundService backgroundService, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {

            if (data.Enums.MessModus != MessmodusEnums.Modus.CL)
            {
                // SettingsEinlesen is true only for these two writes and false afterwards, which
                // lets the check below send the data.
                data.SettingsEinlesen = true;
                data.CLMittelungF1 = 0;
                data.CLMittelungF2 = 0;
                data.SettingsEinlesen = false;
            }
            // MessDatenSetzen_Async is skipped while a caller still has SettingsEinlesen set,
            // which can only be in CL mode: every other mode clears the flag above.
            if (data.SettingsEinlesen == false)
            {
                // A null backgroundService skips each device call, but the window is still
                // updated.
                if (backgroundService != null) backgroundService.MessDatenSetzen_Async(data);
            }

            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                case MessmodusEnums.Modus.Time:
                case MessmodusEnums.Modus.CL:
                    ParameterEinAusblenden.Do(window, data, messgeräteTypEnum);
                    if (data.Enums.MessModus != MessmodusEnums.Modus.CL)
                    {
                        data.SettingsEinlesen = true;
                        data.CLMittelungF1 = 0;
                        data.CLMittelungF2 = 0;
                        data.SettingsEinlesen = false;
                    }
                    data.SettingsEinlesen = true;
                    // Zero counts as unset: Verk becomes 0.88 and D2 becomes 10, the same values
                    // MessmodusAuswahl.DTF writes, while non-zero entries stay.
                    if (data.Verk == 0)
                    {
                        data.Verk = 0.88;
                    }
                    if (data.D2 == 0)
                    {
                        data.D2 = 10;
                    }
                    data.SettingsEinlesen = false;
                    if (backgroundService != null)
                        backgroundService.SetParameterAsync(data);
                    break;
                default:
                    ParameterEinAusblenden.Do(window, data, messgeräteTypEnum);
                    // The calibration save and load buttons are enabled only in this branch, for
                    // the modes not listed in the case above.
                    window.speichernCalButton.IsEnabled = true;
                    window.ladenCalButton.IsEnabled = true;
                    if (backgroundService != null)
                        backgroundService.SetParameterAsync(data);
                    break;
            }
        }
    }
}
