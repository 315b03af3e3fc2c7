using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// A question with Ja and Nein. DialogResult is true for Ja, false for Nein and null when the
    /// window is closed without an answer; anything but Ja is an Abbruch.
    /// </summary>
    public class DialogJaNein
    {
        private readonly string m_text;

        public DialogJaNein(string text)
        {
            m_text = text;
            FontSize = 14;
        }

        public ThemeDark FarbeFestlegen { get; set; }

        public int FontSize { get; set; }

        public bool? DialogResult { get; private set; }

        public bool Abbruch
        {
            get { return DialogResult != true; }
        }

        public void MyFontSize(int größe)
        {
            FontSize = größe;
        }

        public bool? ShowDialog()
        {
            DialogResult = TextDialog.Zeigen(m_text, FontSize, FarbeFestlegen, true);
            return DialogResult;
        }
    }
}
