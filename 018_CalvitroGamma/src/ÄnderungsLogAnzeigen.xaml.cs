/*
 * Shows the text passed to the constructor in the window's text box, centered on screen; the text
 * is set after InitializeComponent creates the box.
 */
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro.Gamma
{
    /// <summary>
    ///     Interaktionslogik für Änderungsloganzeigen.xaml
    /// </summary>
    public partial class ÄnderungsLogAnzeigen : CalvitroWindow
    {
        public ÄnderungsLogAnzeigen(string text)
        {
            InitializeComponent();
            textBox.Text = text;

            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
    }
}
