using Calvitro.Gamma;

namespace Remote_Plugin
{
    /// <summary>
    /// Vor der Kalibrierung müssen die Parameter auf Standartgeräteparameter gestellt werden. 
    /// Das Messgerät wird auf Standart zurückgesetzt. 
    /// Mit Kalibriersequenz muss man die Parameter der Backupliste mit den gestellten Messparameter zuweißen 
    /// sowie die Kalibriersequenz starten
    /// </summary>
    static class KalibrierungStarten
    {
        /// <summary>
        /// Vor der Kalibrierung müssen die Parameter auf Standartgeräteparameter gestellt werden. 
        /// Das Messgerät wird auf Standart zurückgesetzt. 
        /// Mit Kalibriersequenz muss man die Parameter der Backupliste mit den gestellten Messparameter zuweißen 
        /// sowie die Kalibriersequenz starten
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settingsBackup"></param>
        /// <param name="backgroundService"></param>
        /// <param name="kalibrieren"></param>
        public static void Starten(Data data, Backup settingsBackup, KalibrierenAsync kalibrieren, BackgroundService backgroundService)
        {
            // Backup frequencies are written before the device parameters are sent and before the
            // calibration sequence starts.
            RtlClVswrF1F2Zuweisen.Zuweisen(data, settingsBackup);

            backgroundService.BitteWarten = true;
            // Sends the parameters with the wait flag set; the calibration is started right after,
            // without waiting here for completion.
            backgroundService.SetParameterAsync(data);

            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                kalibrieren.TmKalibrierung(data);
            }
            else
            {
                kalibrieren.OslKalibrierung(data);
            }
        }
    }
}
