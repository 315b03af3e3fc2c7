/*
 * Supplies the colors of the user interface and of the drawings from one flag that is fixed when
 * the object is built. Each color property returns one of two colors, chosen by that flag, except
 * Limit, which is red in both modes. The flag is readonly, so an instance always answers with the
 * same set, and switching between dark and light needs a new instance. The parameterless
 * constructor gives the dark set, and passing false gives the light set.
 */
using System.Drawing;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Die Farben der Oberfläche und der Zeichnungen, dunkel (Bildschirm) oder hell (Export, Druck).
    /// </summary>
    public class ThemeDark
    {
        private readonly bool m_isDarkMode;

        /// <summary>
        /// Chains to the flag constructor with true, so a theme built without arguments is dark.
        /// </summary>
        public ThemeDark()
            : this(true)
        {
        }

        public ThemeDark(bool isDarkMode)
        {
            m_isDarkMode = isDarkMode;
        }

        public bool IsDarkMode { get { return m_isDarkMode; } }

        public Color SchriftFarbe { get { return m_isDarkMode ? Color.FromArgb(230, 230, 230) : Color.Black; } }

        public Color FensterHintergrundFarbe { get { return m_isDarkMode ? Color.FromArgb(37, 37, 38) : Color.White; } }

        public Color PlotHintergrund { get { return m_isDarkMode ? Color.FromArgb(20, 20, 20) : Color.White; } }

        public Color TextBoxHintergrundfarbe { get { return m_isDarkMode ? Color.FromArgb(51, 51, 55) : Color.White; } }

        public Color ButtonHintergrundFarbe { get { return m_isDarkMode ? Color.FromArgb(62, 62, 66) : Color.FromArgb(225, 225, 225); } }

        /// <summary>
        /// In dark mode this shares its color with TreeViewItemBackroundMarkiert, but in light mode
        /// the two differ, so changing one does not keep them in step.
        /// </summary>
        public Color ButtonHintergrundFarbeEingeschaltet { get { return m_isDarkMode ? Color.FromArgb(0, 122, 204) : Color.FromArgb(153, 201, 239); } }

        public Color TreeViewItemBackround { get { return m_isDarkMode ? Color.FromArgb(45, 45, 48) : Color.FromArgb(245, 245, 245); } }

        public Color TreeViewItemBackroundMarkiert { get { return m_isDarkMode ? Color.FromArgb(0, 122, 204) : Color.FromArgb(204, 232, 255); } }

        public Color RasterRahmen { get { return m_isDarkMode ? Color.FromArgb(160, 160, 160) : Color.Black; } }

        public Color RasterLinien { get { return m_isDarkMode ? Color.FromArgb(70, 70, 70) : Color.FromArgb(200, 200, 200); } }

        /// <summary>
        /// MessKurve and MessKurveRemoteTool return the same pair of colors but are separate
        /// properties, so a change to one does not carry over to the other.
        /// </summary>
        public Color MessKurve { get { return m_isDarkMode ? Color.Yellow : Color.Blue; } }

        public Color MessKurveÜberlagert1 { get { return m_isDarkMode ? Color.Cyan : Color.DarkGreen; } }

        public Color MessKurveÜberlagert2 { get { return m_isDarkMode ? Color.Magenta : Color.DarkMagenta; } }

        public Color MessKurveÜberlagert3 { get { return m_isDarkMode ? Color.LimeGreen : Color.DarkOrange; } }

        public Color MessKurveRemoteTool { get { return m_isDarkMode ? Color.Yellow : Color.Blue; } }

        public Color MessKurveUnbenutztRemoteTool { get { return m_isDarkMode ? Color.Gray : Color.DarkGray; } }

        public Color Marker { get { return m_isDarkMode ? Color.White : Color.Black; } }

        public Color GammaMaxMarker { get { return m_isDarkMode ? Color.Orange : Color.DarkOrange; } }

        /// <summary>
        /// The limit line is red in both modes, and only LimitBeschriftung, its label color,
        /// follows the mode.
        /// </summary>
        public Color Limit { get { return Color.Red; } }

        public Color LimitBeschriftung { get { return m_isDarkMode ? Color.FromArgb(255, 128, 128) : Color.DarkRed; } }

        public Color WarnEinblendungen { get { return m_isDarkMode ? Color.Orange : Color.OrangeRed; } }

        public Color CableLossEinblendungen { get { return m_isDarkMode ? Color.LightSkyBlue : Color.SteelBlue; } }
    }
}
