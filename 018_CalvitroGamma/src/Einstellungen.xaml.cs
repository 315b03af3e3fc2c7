/*
 * Edits the application's user settings in a window. The constructor loads the stored settings and
 * the window bounds, then each Init method copies one group of values from
 * Properties.Settings.Default into its controls and attaches a digit-only input filter to each
 * numeric text box. The controls hold the edited state until ok_Click copies every group back,
 * saves the settings, runs SettingsImArbeitsOrdnerSichern.Speichern and closes the window. Because
 * Einstellungen_Closed also calls ok_Click, closing the window by any route writes the edits, and
 * no path here discards them. Between the colour dialog and ok_Click, the colour chosen for each
 * measurement type lives only in the background brush of its button.
 */
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Interaktionslogik für Einstellungen.xaml
    /// </summary>
    public partial class Einstellungen : CalvitroWindow
    {
        private Dictionary<string, string> m_langDict = new Dictionary<string, string>();

        private static Regex m_regLangaugeName = new Regex("(.+) \\(.+\\)", RegexOptions.Compiled);

        /// <summary>
        /// Passed to FensterGrößeSpeichern when loading and saving the window bounds under
        /// "settings.bin".
        /// </summary>
        private IApplication m_application;

        public Einstellungen(IApplication application)
        {
            InitializeComponent();
            m_application = application;
            // Runs before any Init method reads Properties.Settings.Default; its counterpart
            // Speichern runs at the end of ok_Click.
            SettingsImArbeitsOrdnerSichern.Laden();
            // Restores the last stored window bounds. Height 610 and width 930 are the fallback values and match
            // the size set in XAML.
            FensterGrößeSpeichern.SettingsContainer c = FensterGrößeSpeichern.Laden(application, "settings.bin", 610, 930, this);
            Width = c.Breite;
            Height = c.Höhe;
            Top = c.Top;
            Left = c.Left;

            // Subscribed before Einstellungen_Closed, and handlers run in subscription order, so
            // on close the window bounds are saved before the settings are written.
            Closed += Window_Closed;

            // Drucker.
            InitDrucker();

            // LinienStärke
            InitLinienstärke();

            // Auswahlradius
            InitAuswahlradius();

            // ExportFarbe
            InitExportFarbe();

            // ExportBreiteHöhe
            InitExportBreiteHöhe();

            // MesstypFarben
            InitMessFarbModus();

            // UpdatePfad
            InitUpdatePfad();

            // Sprache
            Sprache();

            // Logo
            InitLogo();

            // DeltaABS
            InitDeltaABS();

            InitIconGröße();

            InitOperatorFenster();

            // Any close, not only the OK button, goes through ok_Click and writes all settings.
            Closed += Einstellungen_Closed;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            FensterGrößeSpeichern.Speichern(this, m_application, "settings.bin");
        }

        /// <summary>
        /// Passes null for sender and args; ok_Click reads neither of them.
        /// </summary>
        private void Einstellungen_Closed(object sender, EventArgs e)
        {
            ok_Click(null, null);
        }
        #region init

        private void InitOperatorFenster()
        {
            operatorFenster.IsChecked = Properties.Settings.Default.OperatorEingabefenster;
        }

        /// <summary>
        /// Like the other numeric text boxes, both icon size boxes share
        /// EingabeBox_PreviewTextInput, which drops typed characters that are not digits.
        /// </summary>
        private void InitIconGröße()
        {
            datenSatzIcon.Text = Properties.Settings.Default.DatensatzIconGröße.ToString();
            datenSatzIcon.PreviewTextInput += EingabeBox_PreviewTextInput;
            traceIcon.Text = Properties.Settings.Default.TraceIconGröße.ToString();
            traceIcon.PreviewTextInput += EingabeBox_PreviewTextInput;
        }

        private void InitLogo()
        {
            logoPfad.Text = Properties.Settings.Default.LogoPath;
            keinLogo.IsChecked = Properties.Settings.Default.KeinLogo;
        }

        /// <summary>
        /// Only the stored values "en" and "de" change the radio buttons; any other value leaves
        /// them as XAML sets them, and ok_Click then keeps the stored language unless one of them
        /// gets checked.
        /// </summary>
        private void Sprache()
        {
            if (Properties.Settings.Default.Language == "en")
            {
                spracheEn.IsChecked = true;
                spracheDe.IsChecked = false;
            }

            if (Properties.Settings.Default.Language == "de")
            {
                spracheEn.IsChecked = false;
                spracheDe.IsChecked = true;
            }
        }

        private void InitUpdatePfad()
        {
            updatePfad.Text = Properties.Settings.Default.UpdatePath;
            tage.Text = Properties.Settings.Default.UpdateDays.ToString();
            tage.PreviewTextInput += EingabeBox_PreviewTextInput;
        }

        private void InitDeltaABS()
        {
            deltaABS.IsChecked = Properties.Settings.Default.DeltaABS;
        }

        /// <summary>
        /// All twelve colour buttons share Button_Click. Each button's Background is both the
        /// colour shown and the value ok_Click writes back to its Farbe setting, so this list and
        /// the one in ok_Click must pair every setting with the same button.
        /// </summary>
        private void InitMessFarbModus()
        {
            // Callback setzen
            dtf.Click += Button_Click;
            rtl.Click += Button_Click;
            cl.Click += Button_Click;
            trans.Click += Button_Click;
            analyser.Click += Button_Click;
            dtp.Click += Button_Click;
            pimVsTime.Click += Button_Click;
            sweepPim.Click += Button_Click;
            swr.Click += Button_Click;
            dtfswr.Click += Button_Click;
            rest.Click += Button_Click;
            otdr.Click += Button_Click;

            // Farben setzen
            dtf.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeDTF);
            rtl.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeRTL);
            cl.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeCL);
            trans.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeTrans);
            analyser.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeAnalyser);
            pimVsTime.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbePIMimVsTime);
            sweepPim.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeSweepPIM);
            swr.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeSWR);
            dtfswr.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeDTFSWR);
            dtp.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeDTP);
            rest.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeRest);
            otdr.Background = Drawings.WpfBitMapHelper.ColorBrushErzeugen(Properties.Settings.Default.FarbeOTDR);
        }

        /// <summary>
        /// The clicked button is both where the current colour is read and where the new one is
        /// stored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ButtonEinfärben(sender as Button);
        }

        /// <summary>
        /// Opens the modal colour dialog preset with the button's current colour. On cancel the
        /// brush stays unchanged. On accept the button gets a new SolidColorBrush, which reaches
        /// the settings only when ok_Click runs.
        /// </summary>
        private void ButtonEinfärben(Button knopf)
        {
            // Farbdialog anzeigen.
            ColorControl colorControl = new ColorControl();
            Color farbe = Drawings.WpfBitMapHelper.SolidColorBrushInMediaColorUmwandeln(knopf.Background);
            colorControl.Farbe = farbe;
            colorControl.ShowDialog();

            // Nutzer will Farbänderung verwerfen.
            if (colorControl.DialogResult.Value == false)
            {
                return;
            }

            // Neue Farbe setzen.
            knopf.Background = new SolidColorBrush(colorControl.Farbe);
            colorControl.Hide();
        }

        /// <summary>
        /// Fills the list with the installed printers and selects the stored Printer1 only if it is
        /// still installed. Otherwise the list starts without a selection, and unless the user
        /// picks a printer, ok_Click stores an empty printer name.
        /// </summary>
        private void InitDrucker()
        {
            // Drucker einlesen.
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                drucker.Items.Add(printer);
            }

            // Settingsdrucker setzen.
            string settingsDrucker = Properties.Settings.Default.Printer1;
            if (drucker.Items.Contains(settingsDrucker))
            {
                drucker.Text = settingsDrucker;
            }

            // Sortieren
            druckSortieren.IsChecked = Properties.Settings.Default.DruckerSortiert;
        }

        /// <summary>
        /// The two checks cover both values of ExportImmerHell, so exactly one of the two radio
        /// buttons ends up checked.
        /// </summary>
        private void InitExportFarbe()
        {
            // Farben Export
            if (Properties.Settings.Default.ExportImmerHell == true)
            {
                exportHell.IsChecked = true;
                exportDunkel.IsChecked = false;
            }
            if (Properties.Settings.Default.ExportImmerHell == false)
            {
                exportHell.IsChecked = false;
                exportDunkel.IsChecked = true;
            }
        }

        private void InitLinienstärke()
        {
            this.linienStärke.Text = Properties.Settings.Default.StärkeKurvenLinie.ToString();
            this.linienStärke.PreviewTextInput += EingabeBox_PreviewTextInput;
        }

        private void InitAuswahlradius()
        {
            this.auswahlRadius.Text = Properties.Settings.Default.Auswahlradius.ToString();
            this.auswahlRadius.PreviewTextInput += EingabeBox_PreviewTextInput;
        }

        private void InitExportBreiteHöhe()
        {
            this.bildbreite.Text = Properties.Settings.Default.BildExportBreite.ToString();
            this.bildbreite.PreviewTextInput += EingabeBox_PreviewTextInput;
            this.bildhöhe.Text = Properties.Settings.Default.BildExportHöhe.ToString();
            this.bildhöhe.PreviewTextInput += EingabeBox_PreviewTextInput;
        }

        /// <summary>
        /// On accept, the last-used dialog path is saved to the settings at once, independent of
        /// ok_Click. The chosen folder only goes into the text box and becomes UpdatePath when
        /// ok_Click runs.
        /// </summary>
        private void updatePfadButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFolder fd = new OpenFolder();
            fd.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;
            fd.RootFolder = updatePfad.Text;
            fd.Title = GlobalTranslatorService.Translate("Bitte Update Pfad auswählen.", "", "de");
            fd.ShowDialog();
            if (fd.DialogResult.Value == true)
            {
                Properties.Settings.Default.LetzterOpenSavePfad = fd.PfadMitDateinameFürSettingsSpeicherung;
                Properties.Settings.Default.Save();

                updatePfad.Text = fd.SelectedPath;
            }
        }

        /// <summary>
        /// Comparing the nullable DialogResult with != true also returns on null. The path joins
        /// the dialog's folder and file name; for example, folder C:\Bilder and file logo.png give
        /// C:\Bilder\logo.png on Windows.
        /// </summary>
        private void logoPfadButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFile diag = new OpenFile();
            diag.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;
            diag.Filter = new string[] { "*.bmp", "*.png", "*.gif", "*.svg" };
            diag.ShowDialog();
            if (diag.DialogResult != true)
            {
                return;
            }

            Properties.Settings.Default.LetzterOpenSavePfad = diag.PfadMitDateinameFürSettingsSpeicherung;
            Properties.Settings.Default.Save();
            logoPfad.Text = diag.Pfad + Path.DirectorySeparatorChar + diag.DateiName;
        }

        private void EingabeBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is checked, so a composition such as
            // "a1" passes. Pasted text never raises this event, so a field can still hold
            // non-digits or be empty; ok_Click then keeps the stored value for such a field.
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Parses the text as an int and returns it as a double; any text that int.TryParse rejects
        /// falls back to bisher. For example, "12" gives 12, while "", "3.5" or "99999999999"
        /// (beyond the int range) give bisher, so the stored setting is kept.
        /// </summary>
        private static double ZahlOderBisher(string text, double bisher)
        {
            int wert;
            return int.TryParse(text, out wert) ? wert : bisher;
        }

        /// <summary>
        /// Writes every control back into Properties.Settings.Default, then saves. Numeric fields
        /// go through ZahlOderBisher with the current setting as fallback and are cast to each
        /// setting's type. A stored fraction such as 1.5 for the line width is shown as text that
        /// int.TryParse rejects, so it is kept until the user types a whole number.
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // Drucker.
            if (drucker.SelectedItem == null)
            {
                Properties.Settings.Default.Printer1 = string.Empty;
            }
            else
            {
                Properties.Settings.Default.Printer1 = drucker.SelectedItem.ToString();
            }

            Properties.Settings.Default.DruckerSortiert = druckSortieren.IsChecked.Value;

            // Auswahlradius.
            Properties.Settings.Default.Auswahlradius = ZahlOderBisher(auswahlRadius.Text, Properties.Settings.Default.Auswahlradius);

            // LinienStärke.
            Properties.Settings.Default.StärkeKurvenLinie = (float)ZahlOderBisher(linienStärke.Text, Properties.Settings.Default.StärkeKurvenLinie);

            // ExportFarbe.
            if (exportDunkel.IsChecked == true)
            {
                Properties.Settings.Default.ExportImmerHell = false;
            }
            // Checked after exportDunkel, so light wins if both are checked; with neither checked,
            // ExportImmerHell keeps its stored value.
            if (exportHell.IsChecked == true)
            {
                Properties.Settings.Default.ExportImmerHell = true;
            }

            // ExportGröße
            Properties.Settings.Default.BildExportBreite = (int)ZahlOderBisher(bildbreite.Text, Properties.Settings.Default.BildExportBreite);
            Properties.Settings.Default.BildExportHöhe = (int)ZahlOderBisher(bildhöhe.Text, Properties.Settings.Default.BildExportHöhe);

            // WindowsFarben
            Properties.Settings.Default.FarbeDTF = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(dtf.Background);
            Properties.Settings.Default.FarbeRTL = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(rtl.Background);
            Properties.Settings.Default.FarbeCL = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(cl.Background);
            Properties.Settings.Default.FarbeTrans = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(trans.Background);
            Properties.Settings.Default.FarbeAnalyser = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(analyser.Background);
            Properties.Settings.Default.FarbePIMimVsTime = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(pimVsTime.Background);
            Properties.Settings.Default.FarbeSweepPIM = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(sweepPim.Background);
            Properties.Settings.Default.FarbeSWR = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(swr.Background);
            Properties.Settings.Default.FarbeDTFSWR = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(dtfswr.Background);
            Properties.Settings.Default.FarbeDTP = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(dtp.Background);
            Properties.Settings.Default.FarbeRest = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(rest.Background);
            Properties.Settings.Default.FarbeOTDR = Drawings.WpfBitMapHelper.SolidColorBrushInDrawingColorUmwandeln(otdr.Background);

            // DeltaABS
            Properties.Settings.Default.DeltaABS = deltaABS.IsChecked.Value;

            // UpdatePfad
            Properties.Settings.Default.UpdatePath = updatePfad.Text;
            Properties.Settings.Default.UpdateDays = ZahlOderBisher(tage.Text, Properties.Settings.Default.UpdateDays);

            // Logo
            Properties.Settings.Default.LogoPath = logoPfad.Text;
            Properties.Settings.Default.KeinLogo = keinLogo.IsChecked.Value;

            // DatenSatzIconGröße
            Properties.Settings.Default.DatensatzIconGröße = (int)ZahlOderBisher(datenSatzIcon.Text, Properties.Settings.Default.DatensatzIconGröße);

            Properties.Settings.Default.TraceIconGröße = (int)ZahlOderBisher(traceIcon.Text, Properties.Settings.Default.TraceIconGröße);

            Properties.Settings.Default.DruckerSortiert = druckSortieren.IsChecked.Value;

            Properties.Settings.Default.OperatorEingabefenster = operatorFenster.IsChecked.Value;

            // Same pattern as the export colour: the later check wins, and with neither checked
            // Language stays unchanged.
            if (spracheDe.IsChecked == true)
            {
                Properties.Settings.Default.Language = "de";
            }
            if (spracheEn.IsChecked == true)
            {
                Properties.Settings.Default.Language = "en";
            }

            // Both stores run only after every value above has been assigned.
            Properties.Settings.Default.Save();
            SettingsImArbeitsOrdnerSichern.Speichern();

            this.Close();
        }

        #endregion
    }
}
