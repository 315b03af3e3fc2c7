using System.Windows;
using System.Windows.Controls;

namespace Remote_Plugin
{
    /// <summary>
    /// Wires the six marker buttons to one handler, which picks the marker from the last character
    /// of the button text.
    /// </summary>
    class MarkerClickEvents
    {
        private Data m_data;
        private MarkerLimit m_markerLimit;
        private Window m_window;

        public MarkerClickEvents(Data data, MarkerLimit markerLimit, Window window)
        {
            m_data = data;
            m_markerLimit = markerLimit;
            m_window = window;
        }

        public void ClickEventsInit()
        {
            m_window.marker1Button.Click += MarkerButton_Click;
            m_window.marker2Button.Click += MarkerButton_Click;
            m_window.marker3Button.Click += MarkerButton_Click;
            m_window.marker4Button.Click += MarkerButton_Click;
            m_window.marker5Button.Click += MarkerButton_Click;
            m_window.marker6Button.Click += MarkerButton_Click;
        }

        /// <summary>
        /// A click makes the marker the active one and switches it on, a new one in the middle of
        /// the trace; a click on the active marker switches it off. Markers need calibration.
        /// </summary>
        private void MarkerButton_Click(object sender, RoutedEventArgs e)
        {
            if (!m_data.KalOn)
            {
                return;
            }
            string markerButton = (sender as Button).Content.ToString();
            int markerIndex = int.Parse(markerButton[markerButton.Length - 1].ToString()) - 1;
            MarkerDaten marker = m_markerLimit.MarkerDaten;
            if (marker.AktiverMarker == markerIndex && marker.MarkerIsOn[markerIndex])
            {
                marker.MarkerIsOn[markerIndex] = false;
            }
            else
            {
                marker.AktiverMarker = markerIndex;
                if (!marker.MarkerIsOn[markerIndex])
                {
                    marker.MarkerIsOn[markerIndex] = true;
                    MarkerHelfer.PointPositionZuweisen(MarkerHelfer.AnzahlMesspunkte(m_data) / 2, m_data, m_markerLimit);
                }
            }
            m_data.MarkerPosition = marker.MarkerFrequenzOderMeter[marker.AktiverMarker];
            m_markerLimit.MarkerPositionAlt = m_data.MarkerPosition;
            m_window.markerPosTextBox.Text = m_data.MarkerPositionTextBox;
            m_window.MarkerUndPanelBeschriftung();
            m_window.AnzeigePanel.InvalidateVisual();
        }
    }
}
