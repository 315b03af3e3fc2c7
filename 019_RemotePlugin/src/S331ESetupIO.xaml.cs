/*
 * Shows a modal dialog for choosing or typing an entry name, using both the physical keyboard and
 * an on-screen keyboard, over a list that a background service reads asynchronously. The
 * constructor subscribes to the service's events and starts the read. A placeholder tree stays
 * visible until the directory-read event delivers the names, which rebuilds the tree and enables
 * the OK button, the delete button and the name box. Deleting disables those controls and clears
 * the tree. The service's delete event then starts a new read, and that read enables them again.
 * OK checks the name and, in save mode, rejects names that are already listed, then sets the
 * dialog result and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Calvitro;
using Zendaza.Icons;
using ZendazaControls;

namespace Remote_Plugin
{
    public partial class S331ESetupIO : Calvitro.Gui.Wpf.Controls.CalvitroWindow, ICalIO
    {
        Calvitro.Gamma.ThemeDark m_systemFarben;
        private string m_filename = "";
        bool m_abbruch = true;

        /// <summary>
        /// Raises the events that drive the loaded and deleted states of the dialog.
        /// </summary>
        BackgroundService m_backgroundService;
        /// <summary>
        /// Stays null until the first directory read completes.
        /// </summary>
        List<string> m_dateiNamen;
        /// <summary>
        /// The window's own caret position for on-screen keyboard editing, kept separately from the
        /// text box's caret.
        /// </summary>
        int m_index = 0;
        bool m_speichern;
        /// <summary>
        /// Set to true only by ok_Click after validation passes, so any other way of closing leaves
        /// it false.
        /// </summary>
        bool m_dialogResult;


        public S331ESetupIO(Calvitro.Gamma.ThemeDark systemFarben, BackgroundService backgroundService)
        {
            InitializeComponent();

            m_systemFarben = systemFarben;

            this.ContentRendered += Export_ContentRendered;

            // The on-screen keyboard is attached to the name box here and is also subscribed to by
            // this window below.
            dateiName.Init(tastatur);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            SizeChanged += S331ESetupIO_SizeChanged;

            m_backgroundService = backgroundService;
            m_backgroundService.DirectoryKomplettGelesen += BackgroundServiceDirectoryreadCompleted;
            m_backgroundService.SpeicherLöschen += BackgroundServiceMemmoryDelete;
            // The read result arrives through DirectoryKomplettGelesen, not as a return value.
            m_backgroundService.GetDirectoryAsync();

            tastatur.TasteÜbergeben += TastaturTaste;
            tastatur.TasteBackspace += TastaturTasteBackspace;
            tastatur.TasteLöschen += TastaturTasteLöschen;
            tastatur.TasteLinks += TastaturTasteLinks;
            tastatur.TasteRechts += TastaturTasteRechts;

            dateiName.KeyDown += DateiName_KeyDown;
            treeView.SelectedItemChanged += TreeView_SelectedItemChanged;

            Begrüßung();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object element = treeView.SelectedItem;
            if (element == null)
                return;
            // Copies the entry's Tag, which holds the raw untranslated name set in TreeINIT.
            dateiName.Text = (element as TreeViewItem).Tag as string;
        }

        private void DateiName_KeyDown(object sender, KeyEventArgs e)
        {
            // Return acts like clicking OK.
            if (e.Key == Key.Return)
            {
                ok_Click(null, null);
            }
            if (e.Key != Key.Return)
            {
                // Every other key moves m_index one step, as if one character had been typed.
                m_index++;
            }
        }


        private void TastaturTasteRechts(bool obj)
        {
            m_index++;
            dateiName.SelectionStart = m_index;
            dateiName.Focus();
        }

        private void TastaturTasteLinks(bool obj)
        {
            if (m_index > 0)
                m_index--;
            dateiName.SelectionStart = m_index;
            dateiName.Focus();
        }

        private void TastaturTasteLöschen(bool obj)
        {
            dateiName.Text = "";
            m_index = 0;
            dateiName.Focus();
        }

        private void TastaturTasteBackspace(bool obj)
        {
            // Nothing is deleted at position 0. Example: Text "abc" with m_index 2 gives a "ab"
            // and b "c", m_index becomes 1, and the text becomes "ac".
            if (m_index - 1 < 0)
                return;
            try
            {
                string a = dateiName.Text.Substring(0, m_index);
                string b = dateiName.Text.Substring(m_index, dateiName.Text.Length - m_index);

                m_index--;
                a = a.Substring(0, m_index);

                dateiName.Text = a + b;
                dateiName.InvalidateVisual();
                dateiName.Focus();
            }
            catch { }
        }

        private void TastaturTaste(string obj)
        {
            // On-screen key presses are ignored until the directory has loaded and OK is enabled.
            if (!ok.IsEnabled)
                return;

            try
            {
                string a = obj;
                string b = dateiName.Text.Substring(0, m_index);
                string c = dateiName.Text.Substring(m_index, dateiName.Text.Length - m_index - 1);

                dateiName.Text = b + a + c;
                m_index++;
                dateiName.InvalidateVisual();
            }
            catch { }

        }

        /// <summary>
        /// Fills the tree with three untagged placeholder rows, which are replaced once the
        /// directory read completes.
        /// </summary>
        private void Begrüßung()
        {
            treeView.Items.Clear();
            TreeViewItem a = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate("Bitte warten", "", "de"), null, m_systemFarben.SchriftFarbe);
            treeView.Items.Add(a);
            a = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate("Messungen", "", "de"), null, m_systemFarben.SchriftFarbe);
            treeView.Items.Add(a);
            a = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate("werden geladen.", "", "de"), null, m_systemFarben.SchriftFarbe);
            treeView.Items.Add(a);
            treeView.InvalidateVisual();
        }

        private void BackgroundServiceMemmoryDelete(bool obj)
        {
            // Reloads the list after a deletion. Its completion handler then enables the controls
            // again.
            m_backgroundService.GetDirectoryAsync();
        }

        private void BackgroundServiceDirectoryreadCompleted(List<string> dateiNamen)
        {
            m_dateiNamen = dateiNamen;
            TreeINIT();
            ok.IsEnabled = true;
            setupLöschen.IsEnabled = true;
            dateiName.IsEnabled = true;
        }


        /// <summary>
        /// When the list is null or empty, the tree is left as it is. Otherwise each name becomes
        /// one row. The "Speicher leer" entry is shown translated and without an icon, and every
        /// other entry is shown verbatim with the SiteMaster icon.
        /// </summary>
        private void TreeINIT()
        {
            if (m_dateiNamen == null || m_dateiNamen.Count == 0)
                return;

            treeView.Items.Clear();
            for (int i = 0; i < m_dateiNamen.Count; i++)
            {
                if (m_dateiNamen[i] == "Speicher leer")
                {
                    TreeViewItem a = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate(m_dateiNamen[i], "", "de"), null, m_systemFarben.SchriftFarbe);
                    a.Tag = m_dateiNamen[i];
                    treeView.Items.Add(a);
                }
                else
                {
                    TreeViewItem a = WpfTreeHelper.SVGItemErzeugen(null, m_dateiNamen[i], ResourcesCached.SiteMaster, m_systemFarben.SchriftFarbe);
                    a.Tag = m_dateiNamen[i];
                    treeView.Items.Add(a);
                }
            }
            treeView.InvalidateVisual();
        }

        /// <summary>
        /// Write-only. When true, ok_Click refuses names that already appear in the list.
        /// </summary>
        public bool Speichern { set => m_speichern = value; }


        private void S331ESetupIO_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Pins the window at 1020 x 460 whenever its size changes.
            if (Width != 1020)
                Width = 1020;
            if (Height != 460)
                Height = 460;

        }
        public void FarbeSetzen(Calvitro.Gamma.ThemeDark systemFarben)
        {
            m_systemFarben = systemFarben;
            tastatur.FensterFärben(m_systemFarben);
            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
        }

        public string Filename { get => m_filename; }
        public bool Abbruch { get => m_abbruch; }



        public bool GetDialogResoult()
        {
            return m_dialogResult;
        }

        public string GetFilename()
        {
            return dateiName.Text;
        }

        public void MessmodusSetzen(bool recal, Data data)
        {
        }

        public string PfadRückgabeFürSettingsSpeicherung()
        {
            return "";
        }

        /// <summary>
        /// Applies the theme once the content has rendered, as FarbeSetzen does.
        /// </summary>
        private void Export_ContentRendered(object sender, System.EventArgs e)
        {
            tastatur.FensterFärben(m_systemFarben);
            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
        }

        /// <summary>
        /// Implemented explicitly so callers through ICalIO get the modal Window.ShowDialog.
        /// </summary>
        void ICalIO.ShowDialog()
        {
            base.ShowDialog();
        }

        private void setupLöschen_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing before a directory list is available.
            if (m_dateiNamen == null || m_dateiNamen.Count == 0)
                return;
            // Deletes whatever name is in the box. The controls stay disabled until the refreshed
            // list arrives.
            MemoryDelete(dateiName.Text);
            ok.IsEnabled = false;
            setupLöschen.IsEnabled = false;
            dateiName.IsEnabled = false;
        }

        private void MemoryDelete(string Filename)
        {
            m_backgroundService.MemmoryDeleteAsync(Filename);
            // The tree stays empty until TreeINIT rebuilds it from the next read.
            treeView.Items.Clear();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            bool b = false;

            // Only the flag is used here. The cleaned text it returns is discarded, so GetFilename
            // still returns the box text unchanged.
            AufVerboteneZeichenPrüfen(dateiName.Text, ref b);

            if (b)
                return;

            if (m_speichern)
            {
                // In save mode, a case-sensitive exact match against an existing name shows a
                // message and keeps the dialog open.
                for (int i = 0; i < m_dateiNamen.Count; i++)
                {
                    if (m_dateiNamen[i] == dateiName.Text)
                    {
                        MyMessageBox messageBox = new MyMessageBox(GlobalTranslatorService.Translate(" Die Datei kann nicht überschrieben werden. \n Bitte vorher löschen", "", "de"));
                        messageBox.FarbeFestlegen = m_systemFarben;
                        messageBox.ShowDialog();
                        return;
                    }
                }
            }

            m_dialogResult = true;
            Close();
        }

        /// <summary>
        /// Maps umlauts to plain vowels, ß to s and ? to a space, then sets abbruch and shows a
        /// message if the name is empty or starts with a digit. Example: "Ärger" becomes "Arger"
        /// and passes, while "3abc" is rejected.
        /// </summary>
        private string AufVerboteneZeichenPrüfen(string text, ref bool abbruch)
        {
            abbruch = false;
            text = text.Replace('ö', 'o');
            text = text.Replace('Ö', 'O');
            text = text.Replace('ä', 'a');
            text = text.Replace('Ä', 'A');
            text = text.Replace('ü', 'u');
            text = text.Replace('Ü', 'U');
            text = text.Replace('ß', 's');
            text = text.Replace('?', ' ');
            string abbruchText = "";

            if (text.Length == 0)
            {
                abbruchText = GlobalTranslatorService.Translate("Datei Name fehlt", "", "de");
                // A single space stands in for the empty text so that text[0] below does not
                // throw, and the missing-name message is kept.
                text = " ";
            }
            if (char.IsNumber(text[0]))
                abbruchText = GlobalTranslatorService.Translate("Zahlen dürfen nicht am Anfang des Namens stehen", "", "de");
            if (abbruchText != "")
            {
                MyMessageBox data = new MyMessageBox(abbruchText);
                abbruch = true;
                data.FarbeFestlegen = m_systemFarben;
                data.ShowDialog();
            }
            return text;
        }




    }
}
