/*
 * Plugin entry point. Load stores the application, which DTFWindow and TreeFüllen read through
 * Main.Application, and adds an F7 menu item unless the licence has "Readout". Both the menu click
 * and the shortcut container open a new window, but only when at least one TDR trace exists.
 */
using System.Windows;
using System.Windows.Controls;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma;
using Zendaza.Icons;
using System;
using System.Collections.Generic;

namespace DTFparameterÄndern_Plugin
{
    public class Main : IPlugin
    {

        /// <summary>
        /// Static, so other classes reach it through Application without an instance.
        /// </summary>
        private static Calvitro.Gamma.IApplication m_application;

        public static Calvitro.Gamma.IApplication Application { get { return m_application; } }

        private DTFWindow m_dtfWindow;

        public void Load(Calvitro.Gamma.IApplication application)
        {

            // With a null application, nothing is stored and no menu item is added.
            if (application == null)
                return;

            m_application = application;

            // The application is stored before this check, so Application is set even when no menu
            // item is added.
            if (application.LicenceHasInfo("Readout"))
                return;

            MenuItem menuItemDTFParameterändern = new MenuItem();
            menuItemDTFParameterändern.Name = "menuItem_DTFparameterändern";

            menuItemDTFParameterändern.Click += DtfParameterändern_Click;
            menuItemDTFParameterändern.InputGestureText = "F7";
            ZendazaControls.PluginShortCutKontainer container = new ZendazaControls.PluginShortCutKontainer("F7");
            menuItemDTFParameterändern.Tag = container;
            // The shortcut container raises PluginStarten for F7, which opens the window just like
            // a click.
            container.PluginStarten += Container_PluginStarten;

            menuItemDTFParameterändern.Header = ZendazaControls.WpfTreeHelper.SVGItemErzeugen(null, "   " + Calvitro.GlobalTranslatorService.Translate("DTF Messparameter ändern", "", "de"), ResourcesCached.FFT);

            m_application.MenuPlugins(menuItemDTFParameterändern);
        }

        private void Container_PluginStarten()
        {
            if (!MessungenVorhanden())
                return;

            // Each start creates a new window and replaces the reference without closing an
            // earlier one.
            m_dtfWindow = new DTFWindow(m_application);
            m_dtfWindow.Show();
        }

        private void DtfParameterändern_Click(object sender, RoutedEventArgs e)
        {
            if (!MessungenVorhanden())
                return;

           m_dtfWindow = new DTFWindow(m_application);
            m_dtfWindow.Show();
        }

        /// <summary>
        /// Counts the traces in TDR mode and returns true when there is at least one.
        /// </summary>
        private bool MessungenVorhanden()
        {
            IEnumerable<Trace> allTraces = m_application.GetAllTraces();
            int messungen = 0;

            foreach (Trace t in allTraces)
            {
                if (t.MeasurementMode.Mode == MeasurementModes.TDR)
                    messungen++;
            }
            if (messungen == 0)
                return false;
            else
                return true;
        }

        public string Name { get { return "DTF Messparameter ändern"; } }
        public string Programmer { get { return "Jan Becker"; } }


        public bool UnLoad() { return true; }
        public void ShowSettingsDialog() { throw new NotSupportedException(); }
        public bool SupportsSettingsDialog { get { return false; } }
    }
}
