/*
 * Wires the six limit buttons of a Window to one shared click handler. A click reads the limit
 * number from the button caption, fills the limit start, stop and height text boxes with defaults
 * for the current measuring mode, and passes the zero-based index to LimitHelfer.Limitklick
 * together with the held data, markers, colours and device type. It then invalidates the display
 * panel so it repaints. ClickEventsInit must run before clicks do anything, and each further call
 * subscribes the handler again.
 */
using Calvitro.Gamma;
using System.Windows;
using System.Windows.Controls;
using static Remote_Plugin.MessgeräteTyp;

namespace Remote_Plugin
{
    class LimitClickEvent
    {
        private Window m_window;
        private Data m_data;
        private MarkerLimit m_markerLimit;
        private ThemeDark m_systemFarben;
        private BenutztesGerät m_messgeräteTypEnum;

        public LimitClickEvent(Data data, MarkerLimit markerLimit, ThemeDark systemFarben, Window window, BenutztesGerät messgeräteTypEnum)
        {
            m_data = data;
            m_markerLimit = markerLimit;
            m_window = window;
            m_systemFarben = systemFarben;
            m_messgeräteTypEnum = messgeräteTypEnum;
        }

        /// <summary>
        /// Replaces the colour theme that later clicks pass to LimitHelfer; there is no getter.
        /// </summary>
        public ThemeDark FarbeSetzen
        {
            set { m_systemFarben = value; }
        }

        public void ClickEventsInit()
        {
            m_window.limit1Button.Click += LimitButton_Click;
            m_window.limit2Button.Click += LimitButton_Click;
            m_window.limit3Button.Click += LimitButton_Click;
            m_window.limit4Button.Click += LimitButton_Click;
            m_window.limit5Button.Click += LimitButton_Click;
            m_window.limit6Button.Click += LimitButton_Click;
        }

        private void LimitButton_Click(object sender, RoutedEventArgs e)
        {
            string limitButton = (sender as Button).Content.ToString();
            // Only the last character of the caption is parsed, so "Limit 4" gives 4 and index 3;
            // a caption ending in a non-digit makes int.Parse throw.
            int limitButtonNr = int.Parse(limitButton[limitButton.Length - 1].ToString());
            // Defaults are written before LimitHelfer.Limitklick is called, and the panel is
            // invalidated only afterwards.
            StartwerteSetzen();
            LimitHelfer.Limitklick(limitButtonNr - 1, m_window, m_markerLimit, m_data, m_systemFarben, m_messgeräteTypEnum);
            m_window.AnzeigePanel.InvalidateVisual();
        }

        private void StartwerteSetzen()
        {
            // In DTF mode limits cover a distance from 0 to D2; in all other modes they cover the
            // frequency range F1 to F2.
            if (m_data.Enums.MessModus == MessmodusEnums.Modus.DTF)
            {
                m_window.limitStartTextBox.Text = "0";
                m_window.limitStopTextBox.Text = m_data.D2.ToString();
            }
            else
            {
                m_window.limitStartTextBox.Text = m_data.F1.ToString();
                m_window.limitStopTextBox.Text = m_data.F2.ToString();
            }
            // The height is reset to 0 in either mode.
            m_window.limitHöheTextBox.Text = "0";
        }
    }
}
