/*
 * Registers the remote tool as a plugin of the host application. Load keeps the application in a
 * static field, which Application exposes. Unless the licence reports "Readout" info, Load also
 * adds a menu entry with the F9 shortcut. Both the menu click and the shortcut container's
 * PluginStarten event open a new Window bound to that application. No settings dialog is offered,
 * and UnLoad always reports success.
 */
using System;
using System.Windows;
using Calvitro.Gamma;
using System.Windows.Controls;
using Calvitro;
using System.Management;
using Zendaza.Icons;

namespace Remote_Plugin
{
    public class Main : IPlugin
    {
        private static Calvitro.Gamma.IApplication m_application;
        public static Calvitro.Gamma.IApplication Application { get { return m_application; } }

        public void Load(IApplication application)
        {
            if (application == null)
            {
                return;
            }
            // The application is stored before the licence check, so Application is set even when
            // no menu entry is added.
            m_application = application;
            if (application.LicenceHasInfo("Readout"))
            {
                return;
            }
            else
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Name = "menuItem_Remote";
                menuItem.Click += this.Remote_Click;
                menuItem.InputGestureText = "F9";
                // The container is built for "F9", kept in the menu item's Tag, and its
                // PluginStarten event is a second way to open the window.
                var container = new ZendazaControls.PluginShortCutKontainer("F9");
                menuItem.Tag = container;
                container.PluginStarten += Container_PluginStarten;

                menuItem.Header = ZendazaControls.WpfTreeHelper.SVGItemErzeugen(null, "   " + GlobalTranslatorService.Translate("Remote Steuerung", "", "de"), ResourcesCached.Remote);
                m_application.MenuPlugins(menuItem);
            }
        }

        private void Container_PluginStarten()
        {
            // Each start creates a new window. No field holds it, so Main, and with it Application,
            // loads without the WPF assemblies.
            new Window(m_application).Show();
        }

        private void Remote_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from creating or showing the window is swallowed on this path; the
            // shortcut path has no such catch.
            try
            {
                new Window(m_application).Show();
            }
            catch
            {

            }
        }

        public string Name
        {
            get
            {
                return "Remote";
            }
        }

        public string Programmer
        {
            get
            {
                return "Jan Beispiel";
            }
        }
        public bool UnLoad()
        {
            return true;
        }
        public void ShowSettingsDialog()
        {
            // Consistent with SupportsSettingsDialog, which reports false.
            throw new NotSupportedException();
        }
        public bool SupportsSettingsDialog
        {
            get
            {
                return false;
            }
        }
    }
}
