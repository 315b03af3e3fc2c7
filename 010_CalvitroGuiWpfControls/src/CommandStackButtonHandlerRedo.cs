/*
 * Keeps a WPF button in step with a command stack's redo state and turns the button's clicks into
 * redo calls. The constructor subscribes to both events and applies the current state at once.
 * Dispose detaches both handlers.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Calvitro.CommandStacking;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    public class CommandStackButtonHandlerRedo : IDisposable
    {
        private readonly ButtonBase m_button;

        private readonly ICommandStack m_commandStack;

        public CommandStackButtonHandlerRedo(ButtonBase button, ICommandStack commandStack)
        {
            m_button = button;
            m_commandStack = commandStack;

            m_commandStack.StatusChanged += CommandStack_StatusChanged;
            m_button.Click += Button_Click;

            // Sets the tooltip and enabled state now instead of waiting for the first
            // StatusChanged event.
            CommandStack_StatusChanged(m_commandStack);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Checks RedoPosible again, so a click while redo is not possible does nothing.
            if (m_commandStack.RedoPosible)
                m_commandStack.Redo();
        }

        private void CommandStack_StatusChanged(ICommandStack stack)
        {
            m_button.ToolTip = m_commandStack.RedoName;

            m_button.IsEnabled = m_commandStack.RedoPosible;
        }

        #region IDisposable

        public void Dispose()
        {
            m_commandStack.StatusChanged -= CommandStack_StatusChanged;
            m_button.Click -= Button_Click;
        }

        #endregion
    }
}
