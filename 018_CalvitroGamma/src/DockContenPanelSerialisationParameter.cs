/*
 * Maps the four docked panels of the main window to fixed string keys and back, so that a saved
 * docking layout can be restored onto the same panel instances. Both directions use the same four
 * constants. Renaming a key therefore means saved layouts no longer find their panel.
 */
using Calvitro.Gui.Wpf.Controls.Docking;
using System.Windows;

namespace Calvitro.Gamma
{
    // IConfigSerialisationParameter wird anscheinend für den Serealisierung der Sicht benötigt, d.h. es wird damit das Layout des DockWindows 
    // gespeichert
    internal class DockContenPanelSerialisationParameter : DockContentPanel.IConfigSerialisationParameter
    {
        private readonly FrameworkElement m_gerätImport;
        private readonly FrameworkElement m_datenExplorer;
        private readonly FrameworkElement m_propertygrid;
        private readonly MeinZeichenPanel m_zeichenPanel;

        private const string KeyGerätImport = "GerätImport";
        private const string KeyDatenExplorer = "DatenExplorer";
        private const string KeyPropertyGrid = "Properties";
        private const string KeyZeichenPanel = "ZeichenPanel";


        public DockContenPanelSerialisationParameter(FrameworkElement geräteImport, FrameworkElement datenExplorer, FrameworkElement propertygrid, MeinZeichenPanel meinPanel)
        {
            m_gerätImport = geräteImport;
            m_datenExplorer = datenExplorer;
            m_propertygrid = propertygrid;
            m_zeichenPanel = meinPanel;
        }

        /// <summary>
        /// Returns the panel registered for a saved key, or null for any key that is not one of the
        /// four constants.
        /// </summary>
        public System.Windows.UIElement FromIdentification(string id)
        {
            switch (id)
            {
                case KeyGerätImport:
                    return m_gerätImport;
                case KeyDatenExplorer:
                    return m_datenExplorer;
                case KeyPropertyGrid:
                    return m_propertygrid;
                case KeyZeichenPanel:
                    return m_zeichenPanel;
                default:
                    return null;
            }
        }

        public string ToIdentification(System.Windows.UIElement element)
        {
            if (element == m_gerätImport)
                return KeyGerätImport;
            if (element == m_datenExplorer)
                return KeyDatenExplorer;
            if (element == m_propertygrid)
                return KeyPropertyGrid;
            // The comparison is by reference, so only the exact instance given to the constructor
            // matches.
            if ((object)element == m_zeichenPanel)
                return KeyZeichenPanel;
            // An element that is none of the four panels gets an empty key.
            return string.Empty;
        }
    }
}
