/*
 * Shows a drawing of the chosen measuring device in a topmost window centred on the screen, using
 * colours from the ThemeDark passed to the constructor. SetGerätetyp stores the device type and
 * picks the matching drawing object for MeinPanel, and for two cases it also resizes the window.
 * The background colour is applied only once the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;


namespace Remote_Plugin
{
    /// <summary>
    /// Interaction logic for MessgerätSuchen.xaml
    /// </summary>
    public partial class MessgerätSuchen : CalvitroWindow
    {
        private MessgeräteTyp.BenutztesGerät m_Gerät = new MessgeräteTyp.BenutztesGerät();
        private ThemeDark m_systemfarben;
        public MessgerätSuchen(ThemeDark systemfarben)
        {
            this.InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            m_systemfarben = systemfarben;
            this.Topmost = true; 
            this.Loaded += new RoutedEventHandler(MessgerätSuchen_Loaded);
        }
        void MessgerätSuchen_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferring this to Loaded means the brush is applied once the window has loaded.
            Background = WpfBitMapHelper.ColorBrushErzeugen(m_systemfarben.FensterHintergrundFarbe); 
        }
        public void SetGerätetyp(MessgeräteTyp.BenutztesGerät Gerät)
        {
            m_Gerät = Gerät;
            MessgerätZeichnen();
        }
        private void MessgerätZeichnen()
        {
            // The colours are handed to the panel before the drawing object, on every call.
            MeinPanel.SystemFarben = m_systemfarben;
            switch (m_Gerät)
            { 
                // This case leaves Height and Width untouched, so after an earlier S331E call the
                // window keeps 450 by 656.
                case MessgeräteTyp.BenutztesGerät.MS46121:
                    MeinPanel.Messgerät = new MS46121Zeichnen();
                    break;
                case MessgeräteTyp.BenutztesGerät.S331E:
                    this.Height = 450;
                    this.Width = 656;
                    MeinPanel.Messgerät = new S331ESiteMasterZeichnen();
                    break;
                // Every other type value, not just a simulator, gets the 500 by 656 window and the
                // simulator drawing.
                default:
                    this.Height = 500;
                    this.Width = 656;
                    MeinPanel.Messgerät = new SimulatorZeichnen();
                    break;
            }
        }
    }
}
