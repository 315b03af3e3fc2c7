/*
 * Copies six switches from the saved settings once, at construction, so an evaluation run works on
 * fixed values and later saves affect only snapshots taken afterwards; NurDTFLängen is not among
 * them.
 */
using AuswertungFürAlleHFmessungen_Plugin.Properties;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    class Voreinstellungen
    {
        /// <summary>
        /// When true, MessungAuswerten leaves the highest-value and cable-maximum strings empty.
        /// </summary>
        private bool m_maxwert;
        private bool m_durchnitt_d2;
        private bool m_einzelwerte;
        private bool m_dtfEinzelwerte;
        private bool m_markerabstände;
        private bool m_gesamtlänge;

        public Voreinstellungen()
        {
            m_maxwert = Settings.Default.Maxwert;
            m_durchnitt_d2 = Settings.Default.Durchnitt_d2;
            m_einzelwerte = Settings.Default.Einzelwerte;
            m_dtfEinzelwerte = Settings.Default.DTFEinzelwerte;
            m_markerabstände = Settings.Default.Markerabstände;
            m_gesamtlänge = Settings.Default.Gesamtlänge;
        }
        public bool Maxwert
        {
            get { return m_maxwert; }
        }
        public bool Gesamtlänge
        {
            get { return m_gesamtlänge; }
        }
        public bool Markerabstände
        {
            get { return m_markerabstände; }
        }
        public bool DTFEinzelwerte
        {
            get { return m_dtfEinzelwerte; }
        }
        public bool Einzelwerte
        {
            get { return m_einzelwerte; }
        }
        public bool Durchnitt_d2
        {
            get { return m_durchnitt_d2; }
        }
        /// <summary>
        /// Returns the same field as Maxwert; there is no separate stored value behind it.
        /// </summary>
        public bool MaxwertPIM
        {
            get { return m_maxwert; }
        }
    }
}
