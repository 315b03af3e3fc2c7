/*
 * Routes clicks on the six mode buttons of the window to MessModi.auswählen, mapping each button's
 * caption to a measurement mode. The constructor captures the shared data, marker, backup, service
 * and theme objects. ClickEventsInit then subscribes one handler to all six buttons, and each
 * click passes those captured objects along unchanged.
 */
using Calvitro.Gamma;
using System.Windows;
using System.Windows.Controls;

namespace Remote_Plugin
{
    class MessModiClickEvents
    {
        private Data m_data;
        private MarkerLimit m_markerLimit;
        private Backup m_settingsBackup;
        private BackgroundService m_backgroundService;
        /// <summary>
        /// An enum is copied by value, so a device type changed elsewhere after construction is not
        /// seen here.
        /// </summary>
        private MessgeräteTyp.BenutztesGerät m_messgeräteTypEnum;
        private ThemeDark m_systemFarben;
        private Window m_window;

        public MessModiClickEvents(Data data, MarkerLimit markerLimit, ThemeDark systemFarben, Window window, MessgeräteTyp.BenutztesGerät messgeräteTypEnum, BackgroundService backgroundService, Backup settingsBackup)
        {
            m_data = data;
            m_markerLimit = markerLimit;
            m_settingsBackup = settingsBackup;
            m_backgroundService = backgroundService;
            m_messgeräteTypEnum = messgeräteTypEnum;
            m_systemFarben = systemFarben;
            m_window = window;
        }

        /// <summary>
        /// Write-only setter so a theme change can be passed in; clicks after that use the new
        /// colours for button highlighting and for the confirmation dialog.
        /// </summary>
        public ThemeDark Systemfarben
        {
            set
            {
                m_systemFarben = value;
            }
        }

        /// <summary>
        /// Call once after the window's buttons exist; each further call adds the handler again, so
        /// one click would run the mode switch that many times.
        /// </summary>
        public void ClickEventsInit()
        {
            m_window.timeModusButton.Click += Button_Click;
            m_window.clModusButton.Click += Button_Click;
            m_window.dtfModusButton.Click += Button_Click;
            m_window.vswrModusButton.Click += Button_Click;
            m_window.rtlModusButton.Click += Button_Click;
            m_window.transModusButton.Click += Button_Click;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The mode is chosen by the button's Content text, so a caption that differs from the
            // case labels below, for example after relabelling or translating a button, falls into
            // default and does nothing. The sender must be a Button.
            string name = (sender as System.Windows.Controls.Button).Content.ToString();
            switch (name)
            {
                case "Transmission":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.Transmission, m_systemFarben);
                    break;
                case "RTL":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.RTL, m_systemFarben);
                    break;
                case "Time":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.Time, m_systemFarben);
                    break;
                case "CL":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.CL, m_systemFarben);
                    break;
                case "DTF":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.DTF, m_systemFarben);
                    break;
                case "VSWR":
                    MessModi.auswählen(m_window, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.VSWR, m_systemFarben);
                    break;
                default:
                    break;
            }
        }
    }
}
