using Calvitro.Drawing;
using Calvitro.Gamma;

namespace Remote_Plugin
{
    /// <summary>
    /// Each call receives the target size and theme colours.
    /// </summary>
    public interface IMessgerätZeichnen
    {
        //Zeichnet das Messergebnis der verwendeten Geräte
        void Zeichnen(IGraphics graphics, int width, int height, ThemeDark systemFarben);

    }
}
