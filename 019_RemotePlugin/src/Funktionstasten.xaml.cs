/*
 * Turns thirteen buttons into an editor for a TextBox handed in from outside. Buttons 1 to 8 carry
 * user-defined labels that are toggled into or out of the box's text. Buttons 9 to 11 place a
 * single sector label, and buttons 12 and 13 switch between a +45° and a -45° tag. The labels of
 * buttons 1 to 8 are read from the application settings at construction and written back after
 * each right-click rename. A preview left-button handler raises TasteTextÜbergeben with the
 * pressed button's label. The TextBox must be supplied through TextBoxÜbergeben before any button
 * is clicked, because the click handlers read m_textBox without a null check.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvitro.Gamma;
using ZendazaControls;
using Remote_Plugin.Properties;
using Calvitro.Gui.Wpf.Controls;

namespace Remote_Plugin
{
    /// <summary>
    /// Interaktionslogik für Funktionstasten.xaml
    /// </summary>
    public partial class FunktionsTasten : UserControl
    {
        TextBox m_textBox;
        /// <summary>
        /// Starts as a default theme and is replaced by FensterFärben; the right-click label editor
        /// is opened with whichever theme is stored here.
        /// </summary>
        ThemeDark m_systemFarben = new ThemeDark();
        /// <summary>
        /// Only indices 0 to 2 are filled by SektorenStringZuordnen, and only those indices are
        /// read by the sector handlers.
        /// </summary>
        string[] m_sektor= new String[6];

        public FunktionsTasten(){
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Setting the box also builds the sector labels, so the sector buttons work only after
        /// this setter has run.
        /// </summary>
        public System.Windows.Controls.TextBox TextBoxÜbergeben
        {
            set
            {
                m_textBox = value;
                SektorenStringZuordnen();
            }
        }

        private void SektorenStringZuordnen()
        {
            // Example: if the translator returns T for Sek, the loop fills the labels "T 1", "T 2"
            // and "T 3".
            string sek = Calvitro.GlobalTranslatorService.Translate("Sek", "", "de");
            for (int i = 0; i < 3; i++)
            {
                m_sektor[i] = sek + " " + (i + 1);
            }
        }

        public void FensterFärben(ThemeDark systemFarben)
        {
            m_systemFarben = systemFarben;
            FernsterFärben.UserControlFärben(this, this, m_systemFarben);
        }

        /// <summary>
        /// Buttons 9 to 13 get fixed labels that are never stored in settings. Only buttons 1 to 8
        /// get the right-click rename and the toggle click, while all thirteen report their label
        /// on a preview press.
        /// </summary>
        private void Init(){
            FunktionsTaste1.Content = Settings.Default.F1;
            FunktionsTaste2.Content = Settings.Default.F2;
            FunktionsTaste3.Content = Settings.Default.F3;
            FunktionsTaste4.Content = Settings.Default.F4;
            FunktionsTaste5.Content = Settings.Default.F5;
            FunktionsTaste6.Content = Settings.Default.F6;
            FunktionsTaste7.Content = Settings.Default.F7;
            FunktionsTaste8.Content = Settings.Default.F8;


            FunktionsTaste9.Content = "Sek 1";
            FunktionsTaste10.Content = "Sek 2";
            FunktionsTaste11.Content = "Sek 3";
            FunktionsTaste12.Content = "-45°";
            FunktionsTaste13.Content = "+45°";

            FunktionsTaste1.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste2.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste3.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste4.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste5.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste6.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste7.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;
            FunktionsTaste8.MouseRightButtonDown += FunktionsTaste_MouseRightButtonDown;

            // The preview event fires on the press, before Click, which a button raises on release
            // by default, so the label is reported before any click handler changes the text.
            FunktionsTaste1.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste2.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste3.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste4.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste5.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste6.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste7.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste8.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste9.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste10.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste11.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste12.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;
            FunktionsTaste13.PreviewMouseLeftButtonDown += FunktionsTastenTextÜbergeben_MouseLeftButtonDown;

            FunktionsTaste1.Click += FunktionsTaste_Click;
            FunktionsTaste2.Click += FunktionsTaste_Click;
            FunktionsTaste3.Click += FunktionsTaste_Click;
            FunktionsTaste4.Click += FunktionsTaste_Click;
            FunktionsTaste5.Click += FunktionsTaste_Click;
            FunktionsTaste6.Click += FunktionsTaste_Click;
            FunktionsTaste7.Click += FunktionsTaste_Click;
            FunktionsTaste8.Click += FunktionsTaste_Click;

            FunktionsTaste9.Click += FunktionsTaste9_Click;
            FunktionsTaste10.Click += FunktionsTaste10_Click;
            FunktionsTaste11.Click += FunktionsTaste11_Click;
            FunktionsTaste12.Click += FunktionsTaste12_Click;
            FunktionsTaste13.Click += FunktionsTaste13_Click;
        }

        private void FunktionsTaste9_Click(object sender, RoutedEventArgs e)
        {
            SektorZuweisen(0);
        }

        private void FunktionsTaste10_Click(object sender, RoutedEventArgs e)
        {
            SektorZuweisen(1);
        }

        private void FunktionsTaste11_Click(object sender, RoutedEventArgs e)
        {
            SektorZuweisen(2);
        }

        /// <summary>
        /// Keeps exactly one sector label in the text and returns early if the chosen label is
        /// already present. The loop makes a single pass at the first index other than the chosen
        /// one, appending a space and the chosen label only when no translated Sek prefix occurs in
        /// the text. TextBoxSektorZuweisen then swaps any other sector label for the chosen one.
        /// Example with labels T 1 to T 3 and index 2: "Kabel T 1" becomes "Kabel T 3", and "Kabel"
        /// becomes "Kabel T 3".
        /// </summary>
        private void SektorZuweisen(int SektorNummer)
        {
            string textAnpassen = m_textBox.Text;

            if (m_textBox.Text.Contains(m_sektor[SektorNummer]))
            {
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                if (i != SektorNummer)
                {
                    if (m_textBox.Text.Contains(m_sektor[SektorNummer]) == true)
                    {
                        return;
                    }

                    if (m_textBox.Text.Contains(Calvitro.GlobalTranslatorService.Translate("Sek", "", "de")))
                    {
                        break;
                    }
                    else
                    {
                        textAnpassen = textAnpassen + " " + m_sektor[SektorNummer];
                    }

                    break;
                }
            }

            TextBoxSektorZuweisen(SektorNummer, ref textAnpassen);
            TextInTextBox(textAnpassen);
        }

        private void TextInTextBox(string text)
        {
            m_textBox.Text = text;
            m_textBox.Focus();
        }

        /// <summary>
        /// Tests the box's current text but replaces in the ref string, which by now differs at
        /// most by the appended chosen label. Every other sector label found is replaced by the
        /// chosen one.
        /// </summary>
        private void TextBoxSektorZuweisen(int sektor, ref string text)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i != sektor)
                {
                    if (m_textBox.Text.Contains(m_sektor[i]))
                    {
                        text = text.Replace(m_sektor[i], m_sektor[sektor]);
                    }
                }
            }
        }

        /// <summary>
        /// When no 45° tag exists, " +45° " is appended with its spaces; any -45° is then flipped,
        /// so "A -45° " becomes "A +45° ". A 45° without a sign is left unchanged.
        /// </summary>
        private void FunktionsTaste13_Click(object sender, RoutedEventArgs e)
        {
            if (m_textBox.Text.Contains("45°") == false)
            {
                m_textBox.Text = m_textBox.Text + " +45° ";
            }
            string ersetzen = m_textBox.Text;
            m_textBox.Text = ersetzen.Replace("-45°", "+45°");
        }

        /// <summary>
        /// Mirrors button 13: appends " -45° " when no 45° tag exists, then flips any +45° to -45°.
        /// </summary>
        private void FunktionsTaste12_Click(object sender, RoutedEventArgs e)
        {
            if (m_textBox.Text.Contains("45°") == false)
            {
                m_textBox.Text = m_textBox.Text + " -45° ";
            }

            string ersetzen = m_textBox.Text;
            m_textBox.Text = ersetzen.Replace("+45°", "-45°");
        }

        /// <summary>
        /// Toggles the label with no separator: text "A" and label "B" give "AB", and a second
        /// click removes every occurrence of "B", giving "A" again. Buttons with an empty label do
        /// nothing.
        /// </summary>
        private void FunktionsTaste_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (string.IsNullOrEmpty(btn.Content.ToString()))
            {
                return;
            }
            if(m_textBox.Text.Contains(btn.Content.ToString())==false)
            {
                m_textBox.Text = m_textBox.Text + btn.Content.ToString();
            }
            else
            {
                m_textBox.Text = m_textBox.Text.Replace(btn.Content.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// With no subscriber attached, the press is ignored here and only the Click handlers act.
        /// </summary>
        private void FunktionsTastenTextÜbergeben_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(TasteTextÜbergeben != null)
            {
                TasteTextÜbergeben((sender as Button).Content.ToString());
            }
        }

        /// <summary>
        /// ShowDialog blocks until the editor closes, so the edited text is read back only
        /// afterwards. All eight labels are then saved, not just the renamed one.
        /// </summary>
        private void FunktionsTaste_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            TextEingabe fenster = new TextEingabe(m_systemFarben);
            fenster.Text = btn.Content.ToString();
            fenster.ShowDialog();
            btn.Content = fenster.Text;

            FunktionsTastenContentSichern();
        }

        /// <summary>
        /// Persists the labels of buttons 1 to 8 and saves the settings, so Init shows them again
        /// on the next construction.
        /// </summary>
        private void FunktionsTastenContentSichern()
        {
            Settings.Default.F1 = FunktionsTaste1.Content.ToString();
            Settings.Default.F2 = FunktionsTaste2.Content.ToString();
            Settings.Default.F3 = FunktionsTaste3.Content.ToString();
            Settings.Default.F4 = FunktionsTaste4.Content.ToString();
            Settings.Default.F5 = FunktionsTaste5.Content.ToString();
            Settings.Default.F6 = FunktionsTaste6.Content.ToString();
            Settings.Default.F7 = FunktionsTaste7.Content.ToString();
            Settings.Default.F8 = FunktionsTaste8.Content.ToString();
            Settings.Default.Save();
        }

        /// <summary>
        /// Raised on the preview left press of any of the thirteen buttons, carrying that button's
        /// current label.
        /// </summary>
        public event Action<string> TasteTextÜbergeben;
    }
}
