/*
 * Provides an on-screen keyboard control that turns button clicks into events. Letter and space
 * keys report a character through TasteÜbergeben, and backspace, clear and the two arrow keys each
 * raise their own event. A shift toggle switches the letter labels and the case of reported
 * characters until it is pressed again. A host subscribes to these events to edit its own text,
 * and with no subscriber a click has no effect beyond the shift state. FensterFärben lets the host
 * replace the default theme colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Remote_Plugin
{
    /// <summary>
    /// Interaktionslogik für QwertyTastatur.xaml
    /// </summary>
    public partial class QwertyTastatur : UserControl
    {
        /// <summary>
        /// Default theme, used until FensterFärben supplies the host's colours.
        /// </summary>
        Calvitro.Gamma.ThemeDark m_systemFarben = new Calvitro.Gamma.ThemeDark();
        /// <summary>
        /// Shift state. It starts false, so letters are lowercase until the first shift press.
        /// </summary>
        bool m_shift;

        public QwertyTastatur()
        {
            InitializeComponent();
        }

        public void FensterFärben(Calvitro.Gamma.ThemeDark systemFarben)
        {
            m_systemFarben = systemFarben;
            ZendazaControls.FernsterFärben.UserControlFärben(this, this, m_systemFarben);
        }

        /// <summary>
        /// Converts the key text to uppercase when shift is on, then raises TasteÜbergeben. With no
        /// subscriber the key press is dropped.
        /// </summary>
        private void AddiereZeichen(string zeichen)
        {
            if (m_shift)
            {
                zeichen = zeichen.ToUpper();
            }

            if (TasteÜbergeben != null)
            {
                TasteÜbergeben(zeichen);
            }
        }
        /// <summary>
        /// Returns the letter in the case that matches the shift state; it is used to relabel the
        /// letter buttons.
        /// </summary>
        private string GroßKlein(string zeichen)
        {
            if (m_shift)
            {
                zeichen = zeichen.ToUpper();
            }
            else
            {
                zeichen = zeichen.ToLower();
            }
            return zeichen;
        }
        #region Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The label is compared in uppercase, so the space key is recognised whatever the case
            // of its caption, and it sends a single blank instead of its label.
            if ((sender as Button).Content.ToString().ToUpper() == "SPACE")
            {
                AddiereZeichen(" ");
            }
            else
            {
                // Other keys send their displayed content, for example "q", or "Q" with shift on.
                AddiereZeichen((sender as Button).Content.ToString());
            }
        }
        private void Button_Backspace(object sender, RoutedEventArgs e)
        {
            if (TasteBackspace != null)
            {
                // Backspace, clear and the arrow keys carry no character: they always pass true,
                // and the subscriber decides what to do.
                TasteBackspace(true);
            }
        }
        private void Button_Shift(object sender, RoutedEventArgs e)
        {
            // Toggles shift, then relabels the letter buttons from fixed lowercase letters so the
            // labels follow the new state. The button for e is the field named E.
            m_shift = !m_shift;

            ButtonTextÄndern(a, GroßKlein("a"));
            ButtonTextÄndern(b, GroßKlein("b"));
            ButtonTextÄndern(c, GroßKlein("c"));
            ButtonTextÄndern(d, GroßKlein("d"));
            ButtonTextÄndern(E, GroßKlein("e"));
            ButtonTextÄndern(f, GroßKlein("f"));
            ButtonTextÄndern(g, GroßKlein("g"));
            ButtonTextÄndern(h, GroßKlein("h"));
            ButtonTextÄndern(i, GroßKlein("i"));
            ButtonTextÄndern(j, GroßKlein("j"));
            ButtonTextÄndern(k, GroßKlein("k"));
            ButtonTextÄndern(l, GroßKlein("l"));
            ButtonTextÄndern(m, GroßKlein("m"));
            ButtonTextÄndern(n, GroßKlein("n"));
            ButtonTextÄndern(o, GroßKlein("o"));
            ButtonTextÄndern(p, GroßKlein("p"));
            ButtonTextÄndern(q, GroßKlein("q"));
            ButtonTextÄndern(r, GroßKlein("r"));
            ButtonTextÄndern(s, GroßKlein("s"));
            ButtonTextÄndern(t, GroßKlein("t"));
            ButtonTextÄndern(u, GroßKlein("u"));
            ButtonTextÄndern(v, GroßKlein("v"));
            ButtonTextÄndern(w, GroßKlein("w"));
            ButtonTextÄndern(x, GroßKlein("x"));
            ButtonTextÄndern(y, GroßKlein("y"));
            ButtonTextÄndern(z, GroßKlein("z"));
        }
        private void ButtonTextÄndern(Button button, string text)
        {
            button.Content = text;
        }
        private void Button_Clear(object sender, RoutedEventArgs e)
        {
            if (TasteLöschen != null)
            {
                TasteLöschen(true);
            }
        }
        private void buttonRechts_Click(object sender, RoutedEventArgs e)
        {
            if (TasteRechts != null)
            {
                TasteRechts(true);
            }
        }

        private void buttonLinks_Click(object sender, RoutedEventArgs e)
        {
            if (TasteLinks != null)
            {
                TasteLinks(true);
            }
        }

        #endregion

        #region Jump Events (Steuerung der bedingten Ausführung des Programms)

        /// <summary>Wird ausgelöst wenn ein Tastendruck erkannt wird.</summary>
        public event Action<String> TasteÜbergeben;
        /// <summary>Wird ausgelöst, wenn der Benutzer mit der Backspace Taste den letzten Buchstaben löschen möchte.</summary>
        public event Action<Boolean> TasteBackspace;
        /// <summary>Wird ausgelöst, wenn der Benutzer den gesamten Inhalt der Textbox löschen möchte.</summary>
        public event Action<Boolean> TasteLöschen;
        /// <summary>Wird ausgelöst, wenn der Benutzer mit der Pfeiltaste nach links wandern möchte.</summary>
        public event Action<Boolean> TasteLinks;
        /// <summary>Wird ausgelöst, wenn der Benutzer mit der Pfeiltaste nach rechts wandern möchte.</summary>
        public event Action<Boolean> TasteRechts;
        #endregion
    }
}
