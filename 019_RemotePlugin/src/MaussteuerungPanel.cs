using System.Windows.Input;

namespace Remote_Plugin
{
    /// <summary>
    /// Left click into the plot: the active marker, switched on, jumps to the clicked point and
    /// peak or valley tracking ends.
    /// </summary>
    class MaussteuerungPanel
    {
        private Window m_window;

        public MaussteuerungPanel(Window window)
        {
            m_window = window;
        }

        /// <summary>
        /// The plot area starts 50 px from the left and is 70 px narrower than the panel
        /// (MessPlotZeichnen); markers are drawn over it at one step per point (MarkerZeichnen).
        /// </summary>
        public void MouseDown(MouseButtonEventArgs e, Window window, float[] messkurve, MarkerLimit markerLimit, Data data)
        {
            int anzahl = MarkerHelfer.AnzahlMesspunkte(data);
            // Without calibration the curve is a placeholder and no markers are shown.
            if (!data.KalOn || messkurve.Length < anzahl)
            {
                return;
            }
            double teilerX = (window.AnzeigePanel.Width - 70) / anzahl;
            int position = (int)((e.GetPosition(window.AnzeigePanel).X - 50) / teilerX);

            data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            markerLimit.BergTalWert = "";
            markerLimit.MarkerDaten.MarkerIsOn[markerLimit.MarkerDaten.AktiverMarker] = true;
            MarkerHelfer.PointPositionZuweisen(position, data, markerLimit);
            data.MarkerPosition = markerLimit.MarkerDaten.MarkerFrequenzOderMeter[markerLimit.MarkerDaten.AktiverMarker];
            markerLimit.MarkerPositionAlt = data.MarkerPosition;
            window.markerPosTextBox.Text = data.MarkerPositionTextBox;
            window.MarkerUndPanelBeschriftung();
            window.AnzeigePanel.InvalidateVisual();
        }
    }
}
