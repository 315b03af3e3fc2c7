/*
 * Runs a calibration as a state machine driven by the background service's KalibrierungFertig
 * event. Each step shows a modal instruction window, advances m_kalModus and starts the matching
 * asynchronous measurement; when that measurement reports completion, the handler runs the next
 * step. The reflection sequence goes Open, Short, Load, Fertig, and the transmission sequence goes
 * Thru, Fertig. The Fertig step only shows a closing message and resets the state to Keine.
 */
using Calvitro.Gamma;
using Calvitro.Collections;
using ZendazaControls;

namespace Remote_Plugin
{
    /// <summary>
    /// Kalibrierung ablaufen lassen
    /// </summary>
    public class KalibrierenAsync
    {
        private BackgroundService m_backgroundService;

        private Data m_data;
        private MessmodusEnums.Kalibrierung m_kalModus;
        private ThemeDark m_systemFarbe;

        /// <summary>
        /// Farbe des Programmes
        /// </summary>
        public ThemeDark Systemfarben
        {
            set { m_systemFarbe = value; }
        }

        /// <summary>
        /// Appended to the text of the reflection step messages before that text is passed to the
        /// translator.
        /// </summary>
        private string m_primäreSN = "";

        /// <summary>
        /// Serienummer stellen
        /// </summary>
        public void SetPrimäreSN(string serienNummer)
        {
            m_primäreSN = serienNummer;
        }

        /// <summary>
        /// Kalibrierung ablaufen lassen
        /// </summary>
        public KalibrierenAsync(BackgroundService backgroundService, ThemeDark systemFarbe)
        {
            m_systemFarbe = systemFarbe;

            m_kalModus = MessmodusEnums.Kalibrierung.Keine;
            m_backgroundService = backgroundService;
            // The subscription lasts for the object's whole life. While the state is Keine,
            // completion events match no case and are ignored.
            m_backgroundService.KalibrierungFertig += BackgroundServiceFertig;
        }

        /// <summary>
        /// O
        /// S
        /// L
        /// </summary>
        public void OslKalibrierung(Data data)
        {
            m_data = data;
            m_kalModus = MessmodusEnums.Kalibrierung.Open;
            // Calling the completion handler directly runs the first step without waiting for an
            // event; the bool argument is never read.
            BackgroundServiceFertig(true);
        }

        /// <summary>
        /// TM Transmission
        /// </summary>
        public void TmKalibrierung(Data data)
        {
            m_data = data;
            m_kalModus = MessmodusEnums.Kalibrierung.Thru;
            BackgroundServiceFertig(true);
        }

        private void Open()
        {
            m_backgroundService.KalOpenAsync(m_data);
        }

        private void Short()
        {
            m_backgroundService.KalShortAsync(m_data);
        }

        private void Load()
        {
            m_backgroundService.KalLoadAsync(m_data);
        }

        private void Transmission()
        {
            m_backgroundService.KalTransmissionAsync(m_data);
        }

        /// <summary>
        /// Each case sets the next state before starting its measurement, so that measurement's
        /// completion event finds the following step. For example, Open shows its prompt, sets
        /// Short and starts the open measurement; its completion then shows the Short prompt, and
        /// so on until Fertig resets the state to Keine.
        /// </summary>
        private void BackgroundServiceFertig(bool obj)
        {
            switch (m_kalModus)
            {
                case MessmodusEnums.Kalibrierung.Open:

                    Fenster(Calvitro.GlobalTranslatorService.Translate("Open auf RF out Port " + m_primäreSN, "", "de"), m_systemFarbe);
                    m_kalModus = MessmodusEnums.Kalibrierung.Short;
                    Open();

                    break;

                case MessmodusEnums.Kalibrierung.Short:

                    Fenster(Calvitro.GlobalTranslatorService.Translate("Short auf RF out Port " + m_primäreSN, "", "de"), m_systemFarbe);
                    m_kalModus = MessmodusEnums.Kalibrierung.Load;
                    Short();

                    break;

                case MessmodusEnums.Kalibrierung.Load:

                    Fenster(Calvitro.GlobalTranslatorService.Translate("Load auf RF out Port " + m_primäreSN, "", "de"), m_systemFarbe);
                    m_kalModus = MessmodusEnums.Kalibrierung.Fertig;
                    Load();

                    break;

                case MessmodusEnums.Kalibrierung.Thru:

                    Fenster(Calvitro.GlobalTranslatorService.Translate("RF IN mit OUT Port verbinden", "", "de"), m_systemFarbe);
                    m_kalModus = MessmodusEnums.Kalibrierung.Fertig;
                    Transmission();

                    break;

                case MessmodusEnums.Kalibrierung.Fertig:

                    Fenster(Calvitro.GlobalTranslatorService.Translate("Fertig", "", "de"), m_systemFarbe);
                    m_kalModus = MessmodusEnums.Kalibrierung.Keine;

                    break;
            }
        }

        /// <summary>
        /// ShowDialog blocks, so a step's measurement starts only after the user closes its
        /// instruction window.
        /// </summary>
        private void Fenster(string text, ThemeDark systemFarbe)
        {
            MyMessageBox fenster = new MyMessageBox(text) { FarbeFestlegen = systemFarbe };
            fenster.MyFontSize(20);
            fenster.ShowDialog();
        }
    }
}
