/*
 * Toggles three controls of the given window together, either hiding the parameter group, the
 * measuring mode group and the calibration control, or showing them again.
 */
namespace Remote_Plugin
{
    /// <summary>
    /// GUI deaktivieren
    /// </summary>
    static class GUIschützen
    {
        /// <summary>
        /// GUI schützen
        /// </summary>
        /// <param name="window"></param>
        public static void Schützen(Window window)
        {
            // Only the parameter group's visibility decides the direction, so all three controls
            // follow it even if they were out of step.
            if (window.ParametergroupBox.Visibility == System.Windows.Visibility.Visible)
            {
                window.ParametergroupBox.Visibility = System.Windows.Visibility.Hidden;

                window.MessModusGroupBox.Visibility = System.Windows.Visibility.Hidden;
                window.Kalibrieren.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                window.ParametergroupBox.Visibility = System.Windows.Visibility.Visible;

                window.MessModusGroupBox.Visibility = System.Windows.Visibility.Visible;
                window.Kalibrieren.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
