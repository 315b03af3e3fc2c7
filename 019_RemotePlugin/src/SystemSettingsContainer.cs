/*
 * Holds a dark-mode flag and a set of string settings (a backup path, load and save entries, and
 * eight slots F1 to F8) in one serializable object.
 */
using System;

namespace Remote_Plugin
{
    /// <summary>
    /// Binary serialization stores the private fields, so renaming them breaks data that was
    /// already stored.
    /// </summary>
    [Serializable]
    internal class SystemSettingsContainer
    {
        public bool DarkMode;

        string m_backupPfad;
        string m_kalLaden;
        string m_kalSpeichern;
        string m_f1;
        string m_f2;
        string m_f3;
        string m_f4;
        string m_f5;
        string m_f6;
        string m_f7;
        string m_f8;
        /// <summary>
        /// Only DarkMode is set here. Every string stays null until it is assigned.
        /// </summary>
        public SystemSettingsContainer(bool darkMode)
        {
            DarkMode = darkMode;
        }

        public string BackupPfad { get => m_backupPfad; set => m_backupPfad = value; }
        public string KalLaden { get => m_kalLaden; set => m_kalLaden = value; }
        public string KalSpeichern { get => m_kalSpeichern; set => m_kalSpeichern = value; }
        public string F1 { get => m_f1; set => m_f1 = value; }
        public string F2 { get => m_f2; set => m_f2 = value; }
        public string F3 { get => m_f3; set => m_f3 = value; }
        public string F4 { get => m_f4; set => m_f4 = value; }
        public string F5 { get => m_f5; set => m_f5 = value; }
        public string F6 { get => m_f6; set => m_f6 = value; }
        public string F7 { get => m_f7; set => m_f7 = value; }
        public string F8 { get => m_f8; set => m_f8 = value; }
    }
}
