/*
 * Keeps a WPF button in step with a command stack's undo state and turns the button's clicks into
 * undo calls. The constructor subscribes to both events and applies the current state at once.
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
    public class CommandStackButtonHandlerUndo : IDisposable
    {
        private readonly ButtonBase m_button;

        private readonly ICommandStack m_commandStack;

        public CommandStackButtonHandlerUndo(ButtonBase button, ICommandStack commandStack)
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
            // Checks UndoPosible again, so a click while undo is not possible does nothing.
            if (m_commandStack.UndoPosible)
                m_commandStack.Undo();
        }

        private void CommandStack_StatusChanged(ICommandStack stack)
        {
            m_button.ToolTip = m_commandStack.UndoName;

            m_button.IsEnabled = m_commandStack.UndoPosible;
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
