/*
 * Shows the given exports in a list and lets the user pick one. The caller reads SelectedExport,
 * which is null when nothing is selected or the selected item is not an IExport. The OK button
 * stays hidden until an IExport is selected, and clicking the list while one is selected accepts
 * it at once.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Interaktionslogik für ExportAuswählen.xaml
    /// </summary>
    public partial class ExportAuswählen : CalvitroWindow
    {
        public IExport SelectedExport
        {
            get
            {
                return listBox.SelectedItem as IExport;
            }
        }

        private ThemeDark m_systemFarben = new ThemeDark(Properties.Settings.Default.ExportImmerHell);

        public ExportAuswählen(IEnumerable<IExport> exporte)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Made visible by listBox_SelectionChanged; nothing in this class hides it again.
            oK.Visibility = Visibility.Hidden;

            GlobalTranslatorService.Translate(this.Name);

            foreach (IExport exp in exporte)
            {
                listBox.Items.Add(exp);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Abbruch_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Uses the selection as it stands when the mouse button goes down, so a click accepts the
        /// item already selected.
        /// </summary>
        private void listBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (listBox.SelectedItem is IExport)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox.SelectedItem is IExport)
            {
                oK.Visibility = Visibility.Visible;
            }
        }
    }
}
