/*
 * Registers a menu entry in the host application that opens the evaluation window, by click or
 * through the F5 shortcut container. Load stores the application in a static field that other
 * classes read through Main.Application, and adds no menu entry when the licence has a Readout
 * entry. Both entry points first check that at least one trace is not in RT mode, then create and
 * show a new window on every call.
 */
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    public class Main : IPlugin
    {
        private static IApplication m_application;
        private AuswertungsWindow m_dtfWindow;

        public static IApplication Application { get { return m_application; } }

        public void Load(IApplication application)
        {
            // With a null application nothing is stored, so Main.Application stays null.
            if (application == null) return;
            m_application = application;
            // The application is stored before this check, so Main.Application is set even when no
            // menu item is added.
            if (application.LicenceHasInfo("Readout")) return;

            // Button
            MenuItem item = new MenuItem();
            item.Name = "menuItem_AuswertungFürAlleHFmessungen";
            item.Click += Auswertung_Click;
            item.InputGestureText = "F5";
            // The container is kept in the item's Tag and raises PluginStarten for F5, which is
            // handled the same way as a click.
            PluginShortCutKontainer container = new PluginShortCutKontainer("F5");
            item.Tag = container;
            container.PluginStarten += Container_PluginStarten;
            item.Header = WpfTreeHelper.SVGItemErzeugen(null, "   " + Calvitro.GlobalTranslatorService.Translate("Auswertung für alle HF Messungen", "", "de"), Zendaza.Icons.ResourcesCached.Auswerten);
            m_application.MenuPlugins(item);
        }

        private void Container_PluginStarten()
        {
            if (!MessungenVorhanden()) return;

            m_dtfWindow = new AuswertungsWindow(m_application);
            m_dtfWindow.Show();
        }

        void Auswertung_Click(object sender, RoutedEventArgs e)
        {
            if (!MessungenVorhanden()) return;
            m_dtfWindow = new AuswertungsWindow(m_application);
            m_dtfWindow.Show();
        }

        /// <summary>
        /// Gibt es mindestens eine Messung diekeine RTL Messung ist, dann true
        /// </summary>
        private bool MessungenVorhanden()
        {
            IEnumerable<Trace> traces = m_application.GetAllTraces();

            int count = 0;
            foreach (Trace item in traces)
            {
                // Counts traces whose mode is not RT; an empty trace list gives false.
                if (item.MeasurementMode.Mode != MeasurementModes.RT) count += 1;
            }
            if (count == 0) return false;
            else return true;
        }

        public string Name
        {
            get { return "Auswertung für alle HF Messungen"; }
        }

        public string Programmer
        {
            get { return "Jan Beispiel"; }
        }

        public bool UnLoad()
        {
            return true;
        }

        public void ShowSettingsDialog()
        {
            throw new NotSupportedException();
        }

        public bool SupportsSettingsDialog
        {
            get { return false; }
        }
    }
}
