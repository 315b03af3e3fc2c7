/*
 * Edits its own text from on-screen keyboard events and tracks the insertion point in its own
 * counter rather than in the WPF caret. A mouse click copies the caret into that counter. The
 * Left, Right, Backspace, Clear and character events then move the counter or rebuild Text around
 * it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Remote_Plugin
{
    class TextBoxFürTastatur : TextBox
    {
        /// <summary>
        /// Updated only by mouse clicks and the keyboard handlers, not by physical typing.
        /// </summary>
        int m_cursorPositionInTextBox;

        /// <summary>
        /// Subscribes to the keyboard events, so calling it twice makes each key act twice.
        /// </summary>
        public void Init(QwertyTastatur tastatur)
        {
            tastatur.TasteÜbergeben += TastaturTaste;
            tastatur.TasteBackspace += TastaturTasteBackspace;
            tastatur.TasteLöschen += TastaturTasteLöschen;
            tastatur.TasteLinks += TastaturTasteLinks;
            tastatur.TasteRechts += TastaturTasteRechts;
            PreviewMouseUp += TextBoxFürTastatur_PreviewMouseUp;
        }

        private void TextBoxFürTastatur_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_cursorPositionInTextBox = CaretIndex;
        }

        private void TastaturTasteRechts(bool obj)
        {
            // Wraps past the end back to 0. Example: with Text "ab" and index 2, the index becomes
            // 3, which is more than 2, so it is reset to 0.
            m_cursorPositionInTextBox++;

            if (m_cursorPositionInTextBox > Text.Length)
                m_cursorPositionInTextBox = 0;

            SelectionStart = m_cursorPositionInTextBox;
            Focus();
        }

        private void TastaturTasteLinks(bool obj)
        {
            m_cursorPositionInTextBox--;
            if (m_cursorPositionInTextBox < 0)
                m_cursorPositionInTextBox = 0;
            SelectionStart = m_cursorPositionInTextBox;
            Focus();
        }

        private void TastaturTasteLöschen(bool obj)
        {
            Text = "";
            m_cursorPositionInTextBox = 0;
            Focus();
        }

        private void TastaturTasteBackspace(bool obj)
        {
            // Example: with Text "abc" and index 2, the result is "ac" and the index is 1. At
            // index 0 nothing happens.
            if (m_cursorPositionInTextBox - 1 < 0)
                return;
            try
            {
                string a = Text.Substring(0, m_cursorPositionInTextBox);
                string b = Text.Substring(m_cursorPositionInTextBox, Text.Length - m_cursorPositionInTextBox);

                m_cursorPositionInTextBox--;
                a = a.Substring(0, m_cursorPositionInTextBox);


                Text = a + b;
            }
            catch { }
        }

        /// <summary>
        /// Inserts the key text at the counter. Example: with "ab", index 1 and "x", the result is
        /// "axb" and the index is 2. If the counter is past the end, Substring throws, the
        /// exception is swallowed and nothing is inserted.
        /// </summary>
        private void TastaturTaste(string obj)
        {
            try
            {
                string a = obj;
                string b = Text.Substring(0, m_cursorPositionInTextBox);
                string c = Text.Substring(m_cursorPositionInTextBox, Text.Length - m_cursorPositionInTextBox);

                Text = b + a + c;
                m_cursorPositionInTextBox++;
            }
            catch { }

        }

    }
}
