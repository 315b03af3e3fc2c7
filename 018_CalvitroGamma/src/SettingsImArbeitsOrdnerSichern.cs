/*
 * Mirrors a fixed set of user settings into files in the local application-data folder and
 * restores them into Properties.Settings.Default. Speichern copies each setting into a
 * SettingsContainer and writes it with DataContractSerializer. Laden reads that file back, copies
 * every field into the settings and saves them. Laden gives up silently on any read or
 * deserialization error and leaves the current settings untouched, while Speichern lets file
 * errors reach the caller. The dock panel layout is kept separately as plain text in its own file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Calvitro.Gamma
{
    static class SettingsImArbeitsOrdnerSichern
    {
        /// <summary>
        /// Both paths are built once, when the class is first used, from the application-data
        /// folder. The .bin file holds the serializer's XML output.
        /// </summary>
        static string m_pfad = PfadLocalApplicationData.PfadApplicationData() + Path.DirectorySeparatorChar + "settingsMesprove.bin";
        static string m_pfadDocPanel = PfadLocalApplicationData.PfadApplicationData() + Path.DirectorySeparatorChar + "settingsDocPanel.txt";

        /// <summary>
        /// Writes the text as is and replaces any earlier layout; File.WriteAllText creates no
        /// directory.
        /// </summary>
        public static void DockPanelSettingsSpeichern(string settings)
        {
            File.WriteAllText(m_pfadDocPanel, settings);
        }

        /// <summary>
        /// Returns an empty string, not null, when no layout has been saved yet.
        /// </summary>
        public static string DocPanelSettingsLaden()
        {
            if (File.Exists(m_pfadDocPanel))
                return File.ReadAllText(m_pfadDocPanel);
            return "";
        }

        /// <summary>
        /// Takes each value from Properties.Settings.Default at the time of the call, so in-memory
        /// changes not yet saved are included.
        /// </summary>
        public static void Speichern()
        {
            SettingsContainer settings = new SettingsContainer();

            settings.Auswahlradius = Properties.Settings.Default.Auswahlradius ;
            settings.StärkeKurvenLinie = Properties.Settings.Default.StärkeKurvenLinie ;
            settings.ExportImmerHell = Properties.Settings.Default.ExportImmerHell ;
            settings.BildExportBreite = Properties.Settings.Default.BildExportBreite ;
            settings.BildExportHöhe = Properties.Settings.Default.BildExportHöhe ;
            settings.FarbeDTF = Properties.Settings.Default.FarbeDTF ;
            settings.FarbeRTL = Properties.Settings.Default.FarbeRTL ;
            settings.FarbeCL = Properties.Settings.Default.FarbeCL ;
            settings.FarbeTrans = Properties.Settings.Default.FarbeTrans ;
            settings.FarbeAnalyser = Properties.Settings.Default.FarbeAnalyser ;
            settings.FarbePIMimVsTime = Properties.Settings.Default.FarbePIMimVsTime ;
            settings.FarbeSweepPIM = Properties.Settings.Default.FarbeSweepPIM ;
            settings.FarbeSWR = Properties.Settings.Default.FarbeSWR ;
            settings.FarbeDTFSWR = Properties.Settings.Default.FarbeDTFSWR ;
            settings.FarbeDTP = Properties.Settings.Default.FarbeDTP ;
            settings.FarbeRest = Properties.Settings.Default.FarbeRest ;
            settings.FarbeOTDR = Properties.Settings.Default.FarbeOTDR ;
            settings.DeltaABS = Properties.Settings.Default.DeltaABS;
            settings.UpdatePath = Properties.Settings.Default.UpdatePath ;
            settings.UpdateDays = Properties.Settings.Default.UpdateDays ;
            settings.LogoPath = Properties.Settings.Default.LogoPath ;
            settings.KeinLogo = Properties.Settings.Default.KeinLogo ;
            settings.DatensatzIconGröße = Properties.Settings.Default.DatensatzIconGröße ;
            settings.TraceIconGröße = Properties.Settings.Default.TraceIconGröße ;
            settings.DruckerSortiert = Properties.Settings.Default.DruckerSortiert ;
            settings.Language = Properties.Settings.Default.Language ;
            settings.Printer1 = Properties.Settings.Default.Printer1 ;
            settings.LetzterOpenSavePfad = Properties.Settings.Default.LetzterOpenSavePfad ;            
            settings.BildSpeichernFilter = Properties.Settings.Default.BildSpeichernFilter ;            
            // The container field OperatorFenster carries the setting OperatorEingabefenster, and
            // Laden maps it back the same way. Both methods must therefore change together
            // whenever a setting is added or renamed.
            settings.OperatorFenster = Properties.Settings.Default.OperatorEingabefenster;

            DataContractSerializer serializer = new DataContractSerializer(typeof(SettingsContainer));
            // FileMode.Create replaces any earlier file completely.
            using(Stream stream = new FileStream(m_pfad, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, settings);
            }            
        }
        
        /// <summary>
        /// Starts from a default container, but the read either replaces it or the method returns,
        /// so those defaults are never applied.
        /// </summary>
        public static void Laden()
        {
            SettingsContainer settings = new SettingsContainer();
            // A missing file, an unreadable one or a container that no longer matches all end here
            // and return without touching any setting.
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(SettingsContainer));
                using (Stream stream = new FileStream(m_pfad, FileMode.Open, FileAccess.Read))
                {
                    settings = (SettingsContainer)serializer.ReadObject(stream);
                }
            }
            catch
            {
                return;
            }

            Properties.Settings.Default.Auswahlradius = settings.Auswahlradius ;
            Properties.Settings.Default.StärkeKurvenLinie = settings.StärkeKurvenLinie ;
            Properties.Settings.Default.ExportImmerHell = settings.ExportImmerHell ;
            Properties.Settings.Default.BildExportBreite = settings.BildExportBreite ;
            Properties.Settings.Default.BildExportHöhe = settings.BildExportHöhe ;
            Properties.Settings.Default.FarbeDTF = settings.FarbeDTF ;
            Properties.Settings.Default.FarbeRTL = settings.FarbeRTL ;
            Properties.Settings.Default.FarbeCL = settings.FarbeCL ;
            Properties.Settings.Default.FarbeTrans = settings.FarbeTrans ;
            Properties.Settings.Default.FarbeAnalyser = settings.FarbeAnalyser ;
            Properties.Settings.Default.FarbePIMimVsTime = settings.FarbePIMimVsTime ;
            Properties.Settings.Default.FarbeSweepPIM = settings.FarbeSweepPIM ;
            Properties.Settings.Default.FarbeSWR = settings.FarbeSWR ;
            Properties.Settings.Default.FarbeDTFSWR = settings.FarbeDTFSWR ;
            Properties.Settings.Default.FarbeDTP = settings.FarbeDTP ;
            Properties.Settings.Default.FarbeRest = settings.FarbeRest ;
            Properties.Settings.Default.FarbeOTDR = settings.FarbeOTDR ;
            Properties.Settings.Default.DeltaABS = settings.DeltaABS;
            Properties.Settings.Default.UpdatePath = settings.UpdatePath ;
            Properties.Settings.Default.UpdateDays = settings.UpdateDays ;
            Properties.Settings.Default.LogoPath = settings.LogoPath ;
            Properties.Settings.Default.KeinLogo = settings.KeinLogo ;
            Properties.Settings.Default.DatensatzIconGröße = settings.DatensatzIconGröße ;
            Properties.Settings.Default.TraceIconGröße = settings.TraceIconGröße ;
            Properties.Settings.Default.DruckerSortiert = settings.DruckerSortiert ;
            Properties.Settings.Default.Language = settings.Language ;
            Properties.Settings.Default.Printer1 = settings.Printer1 ;
            Properties.Settings.Default.LetzterOpenSavePfad = settings.LetzterOpenSavePfad ;            
            Properties.Settings.Default.BildSpeichernFilter = settings.BildSpeichernFilter ;
            Properties.Settings.Default.OperatorEingabefenster = settings.OperatorFenster;

            // Saving persists the restored values as the application's settings, beyond the
            // in-memory copy.
            Properties.Settings.Default.Save();
        }
    }

    /// <summary>
    /// Serialized by DataContractSerializer as a [Serializable] type without data contract
    /// attributes. All its fields are written, and their names become element names in the file, so
    /// renaming a field changes the file format.
    /// </summary>
    [Serializable]
    public class SettingsContainer
    {
        public double Auswahlradius ;
        public float StärkeKurvenLinie ;
        public bool ExportImmerHell ;
        public int BildExportBreite ;
        public int BildExportHöhe ;
        public System.Drawing.Color FarbeDTF ;
        public System.Drawing.Color FarbeRTL ;
        public System.Drawing.Color FarbeCL ;
        public System.Drawing.Color FarbeTrans ;
        public System.Drawing.Color FarbeAnalyser ;
        public System.Drawing.Color FarbePIMimVsTime ;
        public System.Drawing.Color FarbeSweepPIM ;
        public System.Drawing.Color FarbeSWR ;
        public System.Drawing.Color FarbeDTFSWR ;
        public System.Drawing.Color FarbeDTP ;
        public System.Drawing.Color FarbeRest ;
        public System.Drawing.Color FarbeOTDR ;
        public bool DeltaABS;
        public string UpdatePath ;
        public double UpdateDays ;
        public string LogoPath ;
        public bool KeinLogo ;
        public int DatensatzIconGröße ;
        public int TraceIconGröße ;
        public bool DruckerSortiert ;
        public string Language ;
        public string Printer1 ;
        public string LetzterOpenSavePfad ;
        public string BildSpeichernFilter ;
        public bool OperatorFenster;
    }
}
