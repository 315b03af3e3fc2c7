/*
 * Shows a dialog that asks whether markers and limits should be deleted when a template trace is
 * applied. The check boxes start from saved settings, and the caller reads DeleteMarkers and
 * DeleteLimits after the dialog closes with true.
 */
using System.Windows;
using System.Windows.Controls;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gamma.Properties;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Interaction logic for DialogVorlageAnwenden.xaml
    /// </summary>
    public partial class DialogVorlageAnwenden : CalvitroWindow
    {
        public DialogVorlageAnwenden(Trace vorlage)
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            markerLöschen.IsChecked = Settings.Default.VorlageAnwendenDeleteMarkers;
            limitsLöschen.IsChecked = Settings.Default.VorlageAnwendenDeleteLimits;

            // For EMC and manual-measurement templates the marker box starts unchecked whatever
            // was saved, but the user can still check it.
            if (vorlage.MeasurementMode.Mode == MeasurementModes.EMC || vorlage.MeasurementMode.Mode == MeasurementModes.Manuelle_Messung)
            {
                markerLöschen.IsChecked = false;
            }
        }

        public bool DeleteMarkers
        {
            get { return markerLöschen.IsChecked.Value; }
        }

        public bool DeleteLimits
        {
            get { return limitsLöschen.IsChecked.Value; }
        }   

        private void abbrechen_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void anwenden_Click_1(object sender, RoutedEventArgs e)
        {
            // The choices are saved only on apply, so cancelling keeps the previous defaults for
            // the next time the dialog opens.
            Settings.Default.VorlageAnwendenDeleteMarkers = markerLöschen.IsChecked.Value;
            Settings.Default.VorlageAnwendenDeleteLimits = limitsLöschen.IsChecked.Value;
            Settings.Default.Save();

            DialogResult = true;
            Close();
        }
    }
}
