using System;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// A menu item that runs its own action, without a bound command, when it is clicked itself.
    /// Clicks on its submenu items that bubble up to it do not run the action.
    /// </summary>
    public class MenuItemSelfHandled : MenuItem
    {
        public static MenuItemSelfHandled Create(string header, object icon, Action command)
        {
            return new MenuItemSelfHandled(command) { Header = header, Icon = icon };
        }

        public MenuItemSelfHandled(Action command)
        {
            // This is not checked here, so a null action throws only when the item is clicked.
            m_command = command;
            Click += MenuItem_Click;
        }

        private readonly Action m_command;

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == this)
                m_command();
        }
    }
}
