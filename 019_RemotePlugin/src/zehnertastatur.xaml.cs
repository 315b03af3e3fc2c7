/*
 * A numeric entry window that opens empty and focused, shows a prompt in LabelZahlen and is
 * coloured with the given theme once loaded. Input arrives either typed, filtered by an
 * EingabeBoxMitBinding PreviewTextInput handler, or from on-screen buttons whose Name decides the
 * characters appended. Return or the OK button closes the window, after which the caller reads
 * Ausgabe; CL empties the field and KommaAus hides the comma button.
 */
using Calvitro.Gui.Wpf.Controls;
using System.Windows.Input;
using System.Windows.Controls;
using ZendazaControls;
using Calvitro.Gamma;
using System.Windows;

namespace Remote_Plugin
{
    /// <summary>
    /// Interaktionslogik für ZehnerTastatur.xaml
    /// </summary>
        public partial class ZehnerTastatur : Calvitro.Gui.Wpf.Controls.CalvitroWindow
        {
        /// <summary>
        /// Text is emptied so the window always opens blank; the window gets a fixed 500 by 283
        /// size and is centred on screen.
        /// </summary>
        public ZehnerTastatur(ThemeDark systemFarben, string text)
        {

            InitializeComponent();
            this.TextBox.Focus();
            this.Loaded += Window_Loaded;
            this.TextBox.Text = "";
            this.LabelZahlen.Content = text;
            m_systemFarben = systemFarben;
            this.TextBox.PreviewTextInput += TextBox_PreviewTextInput;
            this.TextBox.KeyDown += TextBox_KeyDown;
            this.Height = 500;
            this.Width = 283;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        }

        /// <summary>
        /// Return closes the window like the OK button, leaving the entered text in TextBox for
        /// Ausgabe.
        /// </summary>
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                this.Close();
        }

        private ThemeDark m_systemFarben;
            //Deklarationen
            ZendazaControls.EingabeBoxMitBinding m_textBoxEingabe = new ZendazaControls.EingabeBoxMitBinding();
            private string m_zahleneingabefeld;
            //Funktionen
            public void KommaAus()
            {
                // Hidden keeps the button's layout space, so the other keys don't shift when the
                // comma key is removed.
                komma.Visibility = System.Windows.Visibility.Hidden;
            }
            private void Window_Loaded(object sender, RoutedEventArgs e)
            {
                ZendazaControls.FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
            }
            void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                m_textBoxEingabe.EingabeBox_PreviewTextInput(sender, e);
            }

            public string Zahleneingabefeld
            {
                set
                {
                    m_zahleneingabefeld = value;
                    this.LabelZahlen.Content = m_zahleneingabefeld;
                }
            }
            public string Ausgabe
            {
                // Reads the live text, so it still returns the input after Close.
                get { return this.TextBox.Text; }
            }
            private void AddZeichen(string zeichen)
            {
                // Appends at the end regardless of caret position, with no check on repeated
                // commas or minus signs; pressing 5 then minus gives 5-.
                this.TextBox.Text = this.TextBox.Text + zeichen;
            }

        private void taste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button Name picks the text: hundert adds 00 and tausend adds 000, so 5 then
            // tausend gives 5000; komma adds a comma, not a period.
            switch ((sender as System.Windows.Controls.Button).Name)
            {
                case "eins":
                    AddZeichen("1");
                    break;
                case "zwei":
                    AddZeichen("2");
                    break;
                case "drei":
                    AddZeichen("3");
                    break;
                case "vier":
                    AddZeichen("4");
                    break;
                case "fünf":
                    AddZeichen("5");
                    break;
                case "sechs":
                    AddZeichen("6");
                    break;
                case "sieben":
                    AddZeichen("7");
                    break;
                case "acht":
                    AddZeichen("8");
                    break;
                case "neun":
                    AddZeichen("9");
                    break;
                case "null":
                    AddZeichen("0");
                    break;
                case "hundert":
                    AddZeichen("00");
                    break;
                case "tausend":
                    AddZeichen("000");
                    break;
                case "minus":
                    AddZeichen("-");
                    break;
                case "komma":
                    AddZeichen(",");
                    break;
                // CL empties the field but leaves the window open.
                case "CL":
                    TextBox.Text = string.Empty;
                    break;
                case "OK":
                    this.Close();
                    break;
            }
        }
    }
}
