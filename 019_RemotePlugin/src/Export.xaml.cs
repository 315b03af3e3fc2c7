/*
 * A WPF dialog that collects an export file name through an on-screen keyboard and lets the user
 * choose a backup file. Pressing Return or the export button stores the typed name in DateiName
 * and closes the dialog. The backup picker remembers its path in application settings and can
 * merge an existing backup into the export data before closing. The caller reads DateiName,
 * Backuppfad and Abbruch after ShowDialog returns.
 */
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gamma.DataSerialization;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Serialization.Data;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Serializer;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Windows.Documents;
using System.Drawing.Text;
using Image = System.Drawing.Image;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using System.Windows.Markup;

namespace Remote_Plugin
{
    public partial class Export : CalvitroWindow
    {
        /// <summary>
        /// Only used by the reset button, which clears all measurement counters.
        /// </summary>
        private ExportMessungenZähler m_exportDatenZähler;
        private ExportDaten m_exportDaten;
        private Calvitro.Gamma.ThemeDark m_systemFarben;
        string m_name;
        /// <summary>
        /// An empty string means no backup file has been chosen. It is set by the caller or by
        /// Backup_Click.
        /// </summary>
        string m_backuppfad = "";
        bool m_abbruch = false;

        public Export(ExportMessungenZähler exportDatenZähler, ExportDaten exportDaten, Calvitro.Gamma.ThemeDark systemFarben)
        {           
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            ResizeMode = ResizeMode.NoResize;
            textBox1.Text = "";
            textBox1.Text = exportDaten.AlterDateiName;
            textBox1.Focus();
            textBox1.KeyDown += TextBox1_KeyDown;
            // Connects the text box to the on-screen keyboard, and the function keys to the same
            // text box.
            textBox1.Init(tastatur);
            funktionsTasten.TextBoxÜbergeben = textBox1;

            m_exportDatenZähler = exportDatenZähler;
            m_exportDaten = exportDaten;
            m_systemFarben = systemFarben;
            // Colouring is deferred to ContentRendered, after the window's controls have been
            // rendered.
            ContentRendered += Export_ContentRendered;            
        }

        /// <summary>
        /// Return scans until the first character that is not a space. An empty name closes the
        /// dialog, an all-space name such as "   " clears the box, and a name with any other
        /// character, such as " a", goes to Exportieren_Click.
        /// </summary>
        private void TextBox1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                m_name = textBox1.Text;
                bool ungültigesSymbol = false;
                bool LeerzeichenGefunden = false;
                for (int i = 0; i < m_name.Length; i++)
                {
                    if ((byte)m_name[i] == 32)
                    {
                        LeerzeichenGefunden = true;
                        continue;
                    }
                    else
                    {
                        LeerzeichenGefunden = false;
                        ungültigesSymbol = true;
                        break;
                    }
                }
                if (!ungültigesSymbol || LeerzeichenGefunden)
                {
                    if (LeerzeichenGefunden)
                        textBox1.Text = "";
                    else
                        Close();
                }
                else
                    Exportieren_Click(null, null);
            }

        }

        private void Export_ContentRendered(object sender, EventArgs e)
        {
            tastatur.FensterFärben(m_systemFarben);
            funktionsTasten.FensterFärben(m_systemFarben);
            ZendazaControls.FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
            textBox1.Focus();
        }

        public string DateiName
        {
            get =>                
                m_name;
        }
        public string Backuppfad
        {
            get => m_backuppfad;
            set => m_backuppfad = value;
        }
        public bool Abbruch
        {
            get =>               
                m_abbruch;
        }
        /// <summary>
        /// Without a backup path the user is warned and shown the backup picker. The dialog then
        /// closes with the typed name whether or not a path was chosen.
        /// </summary>
        private void Exportieren_Click(object sender, RoutedEventArgs e)
        {
            if (m_backuppfad == "")
            {
                MyMessageBox nichtExportBox = new MyMessageBox(GlobalTranslatorService.Translate("Kein Backuppfad aktiviert ! "));
                nichtExportBox.MyFontSize(20);
                nichtExportBox.FarbeFestlegen = m_systemFarben;
                nichtExportBox.ShowDialog();
                Backup_Click(null, null);
            }
            m_name = textBox1.Text;
            Close();
        }

        /// <summary>
        /// The chosen path is kept even when the user declines to append to an existing file. In
        /// that case no merge takes place.
        /// </summary>
        private void Backup_Click(object sender, RoutedEventArgs e)
        {
            HDDFile backupPfad = new HDDFile(m_systemFarben);
            backupPfad.Filter = new string[] { "*.GammaD" };
            // The settings entry seeds the picker, and the value after the dialog is saved back so
            // the next session starts there.
            backupPfad.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.BackupPfad;
            backupPfad.ShowDialog();
            Properties.Settings.Default.BackupPfad = backupPfad.PfadMitDateinameFürSettingsSpeicherung;
            Properties.Settings.Default.Save();
            m_backuppfad = backupPfad.Pfad;
            if (File.Exists(backupPfad.Pfad))
            {
                var dialogBox = new DialogJaNein(GlobalTranslatorService.Translate("Datei bereits vorhanden, Messungen anhängen ?"))
                {
                    FarbeFestlegen = m_systemFarben
                };
                dialogBox.MyFontSize(20);
                dialogBox.ShowDialog();
                if (dialogBox.Abbruch)
                {
                    return;
                }

                else
                    ContainerZusammenführen.Merge(backupPfad.Pfad, m_exportDaten);
            }
        }

        /// <summary>
        /// Clears all six measurement counters held by the shared counter object.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_exportDatenZähler.MessungenZählerReset();
        }
    }
}
