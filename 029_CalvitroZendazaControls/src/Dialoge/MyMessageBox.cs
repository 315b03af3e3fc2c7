using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// A message with an OK button, shown modally.
    /// </summary>
    public class MyMessageBox
    {
        private readonly string m_text;

        public MyMessageBox(string text)
        {
            m_text = text;
            FontSize = 14;
        }

        public ThemeDark FarbeFestlegen { get; set; }

        public int FontSize { get; set; }

        public void MyFontSize(int größe)
        {
            FontSize = größe;
        }

        public bool? ShowDialog()
        {
            return TextDialog.Zeigen(m_text, FontSize, FarbeFestlegen, false);
        }
    }
}
