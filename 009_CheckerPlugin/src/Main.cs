/*
 * Plugin entry point. On load it keeps the host application in a static field and adds a Checker
 * menu item backed by an F6 shortcut container. Both the menu click and the shortcut open a new
 * checker Window, but only when at least one non-virtual measurement trace exists. A licence
 * carrying the Readout info still stores the host but adds no menu entry.
 */
using System;
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls.Logging;
using Calvitro.Logging;
using Zendaza.Icons;
using System.Windows;
using Calvitro.Gamma.Drawings;
using ZendazaControls;
using System.Windows.Controls;

namespace Checker_Plugin
{
    public class Main:IPlugin
    {

        /// <summary>
        /// Shared by all instances and exposed through Application; it is assigned before the
        /// licence check, so it is filled even when no menu is added.
        /// </summary>
        static IApplication m_application;
        /// <summary>
        /// Replaced by each new checker window; the previous window is not closed here.
        /// </summary>
        Window m_window;
        
        public static IApplication Application { get => m_application; }

        public void Load(IApplication application)
        {
            if (application == null)
                return;

            m_application = application;

            // if plugin is licenced for readout only, we don't use it
            if (application.LicenceHasInfo("Readout"))
                return;

            var checkerÄndern = new System.Windows.Controls.MenuItem();
            checkerÄndern.Name = "menuItem_Checker";
            checkerÄndern.Click += Checkerändern_Click;
            checkerÄndern.InputGestureText = "F6";

            // The container is built with "F6" and kept in the menu item's Tag; its PluginStarten
            // event runs the same check-then-open steps as a click.
            var container = new PluginShortCutKontainer("F6");
            checkerÄndern.Tag = container;
            container.PluginStarten += Container_PluginStarten;

            checkerÄndern.Header = WpfTreeHelper.SVGItemErzeugen(null, "   " + GlobalTranslatorService.Translate("Checker", "", "de"), ResourcesCached.Checker);
            // when we are plugin inside MESprove
            application.MenuPlugins(checkerÄndern);
        }

        private void Container_PluginStarten()
        {
            if (!MessungenVorhanden())
                return;

            m_window = new Window(m_application);

            m_window.Show();
        }

        private void Checkerändern_Click(object sender,RoutedEventArgs e)
        {
            if (!MessungenVorhanden())
                return;

            m_window = new Window(m_application);

            m_window.Show();

        }

        /// <summary>
        /// Counts traces whose mode is not Virtual; the result is false only when there are no
        /// traces or all of them are virtual. Example: two virtual traces and one real trace give
        /// true.
        /// </summary>
        private bool MessungenVorhanden()
        {
            var traces = m_application.GetAllTraces();
            int count = 0;

            foreach (var trace in traces)
            {
                if (trace.MeasurementMode.Mode != MeasurementModes.Virtual)
                    count++;
            }

            if (count == 0)
                return false;
            else
                return true;
        }

        public string Name => "Checker";
        public string Programmer => "Max Mustermann";
        public bool UnLoad() { return true; }
        /// <summary>
        /// Throws, matching SupportsSettingsDialog being false.
        /// </summary>
        public void ShowSettingsDialog() { throw new NotSupportedException(); }
        public bool SupportsSettingsDialog => false;
    }
}
