using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// Asks whether an existing file is overwritten. DialogResult is true for Ja, false for Nein
    /// and null when the window is closed without an answer.
    /// </summary>
    public class ÜberspeichernJaNein
    {
        public ÜberspeichernJaNein()
        {
            FontSize = 14;
        }

        public ThemeDark FarbeFestlegen { get; set; }

        public int FontSize { get; set; }

        public bool? DialogResult { get; private set; }

        public void MyFontSize(int größe)
        {
            FontSize = größe;
        }

        public bool? ShowDialog()
        {
            DialogResult = TextDialog.Zeigen(Calvitro.GlobalTranslatorService.Translate("Datei ist bereits vorhanden. Überschreiben ?", "", "de"), FontSize, FarbeFestlegen, true);
            return DialogResult;
        }
    }
}
