/*
 * Keeps seven check boxes in step with the user settings: they are filled from
 * Properties.Settings.Default when the window is built, and every check or uncheck writes all
 * seven back, saves them and then raises Changed. Closing the window writes and saves them once
 * more but raises nothing. The handlers are attached only after loading, so filling the boxes does
 * not itself save or notify.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// Interaction logic for Einstellungen.xaml
    /// </summary>
    public partial class Einstellungen : Calvitro.Gui.Wpf.Controls.CalvitroWindow
    {
        /// <summary>
        /// Raised after each toggle, once the settings are already saved, so a listener reading
        /// Properties.Settings.Default sees the new state; closing the window does not raise it.
        /// </summary>
        public event Action Changed;

        public Einstellungen()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Closing persists the current check states even when nothing was toggled since the
            // last save.
            this.Closed += new EventHandler(Einstellungen_Closed);
            // Must run before the handlers below are attached: setting IsChecked to true raises
            // Checked, which would otherwise save and notify while only some boxes are loaded.
            EinstellungenLaden();
            maxWertAusblenden.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            maxWertAusblenden.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            markerAbstände.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            markerAbstände.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            rtlEimnzelWerteAusblenden.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            rtlEimnzelWerteAusblenden.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            gesamtLängeAnzeigen.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            gesamtLängeAnzeigen.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            durchschnittDurch2.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            durchschnittDurch2.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            dtfEimnzelWerteAusblenden.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            dtfEimnzelWerteAusblenden.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
            nurDTFlängen.Checked += new RoutedEventHandler(SettingsChanged_Checked);
            nurDTFlängen.Unchecked += new RoutedEventHandler(SettingsChanged_Checked);
        }

        private void SettingsChanged_Checked(object sender, RoutedEventArgs e)
        {
            // Reuses the close handler with null arguments only to write and save all seven
            // values; saving comes first so Changed listeners read the updated settings.
            Einstellungen_Closed(null, null);
            OnChanged();
        }

        private void OnChanged()
        {
            // With no subscribers Changed is null, and invoking it would throw.
            if (Changed != null)
            {
                Changed();
            }
        }

        private void Einstellungen_Closed(object sender, EventArgs e)
        {
            // IsChecked is a nullable bool, so .Value requires every box to hold true or false; a
            // null state would throw InvalidOperationException here.
            Properties.Settings.Default.Maxwert = maxWertAusblenden.IsChecked.Value;
            Properties.Settings.Default.Markerabstände = markerAbstände.IsChecked.Value;
            Properties.Settings.Default.Einzelwerte = rtlEimnzelWerteAusblenden.IsChecked.Value;
            Properties.Settings.Default.Gesamtlänge = gesamtLängeAnzeigen.IsChecked.Value;
            Properties.Settings.Default.Durchnitt_d2 = durchschnittDurch2.IsChecked.Value;
            Properties.Settings.Default.DTFEinzelwerte = dtfEimnzelWerteAusblenden.IsChecked.Value;
            Properties.Settings.Default.NurDTFLängen = nurDTFlängen.IsChecked.Value;
            // Save writes the values to the settings store, so they survive a restart.
            Properties.Settings.Default.Save();
        }

        private void EinstellungenLaden()
        {
            maxWertAusblenden.IsChecked = Properties.Settings.Default.Maxwert;
            markerAbstände.IsChecked = Properties.Settings.Default.Markerabstände;
            rtlEimnzelWerteAusblenden.IsChecked = Properties.Settings.Default.Einzelwerte;
            gesamtLängeAnzeigen.IsChecked = Properties.Settings.Default.Gesamtlänge;
            durchschnittDurch2.IsChecked = Properties.Settings.Default.Durchnitt_d2;
            dtfEimnzelWerteAusblenden.IsChecked = Properties.Settings.Default.DTFEinzelwerte;
            nurDTFlängen.IsChecked = Properties.Settings.Default.NurDTFLängen;
        }
    }
}
