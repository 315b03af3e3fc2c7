/*
 * Translates the plugin's display texts once and keeps them for the drawing code. Init passes each
 * German source text to GlobalTranslatorService with language "de" and stores the result in its
 * own field. Each getter returns the stored string. Init must run before any getter is read,
 * otherwise the getters return null.
 */
using Calvitro;
using Calvitro.Gamma;


namespace Remote_Plugin
{
  
    public class SchnellÜbersetzer
    {
        /// <summary>
        /// There is one field per text, and each stays null until Init runs.
        /// </summary>
        private string m_bitteWarten;
        private string m_messungAngehalten;
        private string m_kalibrierungAus;
        private string m_startStopVorKalEingeben;
        private string m_limitÜberschritten;
        private string m_messZeit;
        private string m_sekunden;
        private string m_neu;
        private string m_max;
        private string m_min;
        private string m_aktiv;
        private string m_auflösung;
        private string m_zuWenigMarker;
        private string m_messung;
        private string m_mittlereDämpfung;
        private string m_durchschnittlicheDämpfung;

        /// <summary>
        /// Can be called again to refill every field.
        /// </summary>
        public void Init()
        {
            m_bitteWarten = GlobalTranslatorService.Translate("Bitte warten", "", "de");
            m_messungAngehalten = GlobalTranslatorService.Translate("Mess. angehalten", "", "de");
            m_kalibrierungAus = GlobalTranslatorService.Translate("Kalibrierung aus", "", "de");
            m_startStopVorKalEingeben = GlobalTranslatorService.Translate("Start-Stop Frequenzen vor dem Kal. eingeben", "", "de");
            // The source text starts with a space, and PanelPaint adds two more before drawing it.
            m_limitÜberschritten = GlobalTranslatorService.Translate(" Limit überschritten", "", "de");
            m_messZeit = GlobalTranslatorService.Translate("Messzeit", "", "de");
            m_sekunden = GlobalTranslatorService.Translate("Sek.", "", "de");
            m_neu = GlobalTranslatorService.Translate("Neu", "", "de");
            m_max = GlobalTranslatorService.Translate("Max", "", "de");
            m_min = GlobalTranslatorService.Translate("Min", "", "de");
            m_aktiv = GlobalTranslatorService.Translate("Aktiv", "", "de");
            m_auflösung = GlobalTranslatorService.Translate("Aufl.", "", "de");
            m_zuWenigMarker = GlobalTranslatorService.Translate("Zu wenig Marker", "", "de");
            m_messung = GlobalTranslatorService.Translate("Mess.", "", "de");
            // MessPlotZeichnen shows this text in CL mode, in front of the attenuation value.
            m_mittlereDämpfung =GlobalTranslatorService.Translate("Mittlere Dämpfung", "","de");
            m_durchschnittlicheDämpfung = GlobalTranslatorService.Translate("Durchschnitt Dämpfung", "", "de");
        }

        /// <summary>
        /// Translated separately from MittlereDämpfung, although both name an attenuation.
        /// </summary>
        public string DurchschnittlicheDämpfung
        {
            get { return m_durchschnittlicheDämpfung; }
        }

        public string MittlereDämpfung
        {
            get { return m_mittlereDämpfung; }
        }

        /// <summary>
        /// Backed by the "Mess." translation, and distinct from the Messung property below.
        /// </summary>
        public string MessungKürzel
        {
            get { return m_messung; }
        }

        public string ZuWenigMarker
        {
            get { return m_zuWenigMarker; }
        }

        public string Auflösung
        {
            get { return m_auflösung; }
        }

        public string Aktiv
        {
            get { return m_aktiv; }
        }

        public string Min
        {
            get { return m_min; }
        }

        public string Max
        {
            get { return m_max; }
        }

        public string Neu
        {
            get { return m_neu; }
        }

        public string Sekunden
        {
            get { return m_sekunden; }
        }

        public string MessZeit
        {
            get { return m_messZeit; }
        }

        public string BitteWarten
        {
            get { return m_bitteWarten; }
        }

        public string MessungAngehalten
        {
            get
            {
                return m_messungAngehalten;

            }
        }

        public string KalibrierungAus
        {
            get { return m_kalibrierungAus; }
        }

        public string StartStopVorKalEingeben
        {
            get { return m_startStopVorKalEingeben; }
        }

        public string LimitÜberschritten
        {
            get { return m_limitÜberschritten; }
        }

        /// <summary>
        /// Not set by Init and not tied to m_messung; it stays null unless code in the same
        /// assembly assigns it.
        /// </summary>
        public object Messung { get; internal set; }
    }
}
