/*
 * Dialog for choosing the measuring device: each of the three device buttons stores its device
 * type and closes the window, and the caller reads the choice through Gerät afterwards. If the
 * window is closed any other way, Gerät keeps the Undefiniert value set in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gamma;
using ZendazaControls;

namespace Remote_Plugin
{
    /// <summary>
    /// Interaktionslogik für Geräteauswahl.xaml
    /// </summary>
    public partial class Geräteauswahl : CalvitroWindow
    {
        MessgeräteTyp.BenutztesGerät m_gerät;
        ThemeDark m_systemFarben;

        public Geräteauswahl(ThemeDark systemFarben)
        {
            InitializeComponent();
            this.m_systemFarben = systemFarben;
            this.Loaded += Geräteauswahl_Loaded;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            m_gerät = MessgeräteTyp.BenutztesGerät.Undefiniert;
        }

        /// <summary>
        /// The theme colours are applied once the window has loaded, rather than in the
        /// constructor.
        /// </summary>
        private void Geräteauswahl_Loaded(object sender, RoutedEventArgs e)
        {
            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
        }

        public MessgeräteTyp.BenutztesGerät Gerät
        {
            get
            {
                return m_gerät;
            }
        }

        /// <summary>
        /// Close ends ShowDialog, so the caller sees the value of m_gerät that was set here.
        /// </summary>
        private void MS46121_Click(object sender, RoutedEventArgs e)
        {
            m_gerät = MessgeräteTyp.BenutztesGerät.MS46121;
            this.Close();
        }

        private void Simulator_Click(object sender, RoutedEventArgs e)
        {
            m_gerät = MessgeräteTyp.BenutztesGerät.Simulator;
            this.Close();
        }

        private void S331E_Click(object sender, RoutedEventArgs e)
        {
            m_gerät = MessgeräteTyp.BenutztesGerät.S331E;
            this.Close();
        }
    }
}
