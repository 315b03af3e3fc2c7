/*
 * Undo/redo bar that connects an ICommandStack to two buttons and to Ctrl+Z and Ctrl+Y in the host
 * window. Assigning CommandStack moves the four change subscriptions from the old stack to the new
 * one and copies the stack's current state into the buttons. From then on the stack's events keep
 * the buttons' enabled state and tooltips current. The keyboard shortcuts hang on the containing
 * Window and are moved whenever the visual parent changes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Input;
using Calvitro.CommandStacking;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for CommandControl.xaml
    /// </summary>
    public partial class CommandControl : UserControl
    {
        public CommandControl()
        {
            this.InitializeComponent();
        }

        ICommandStack m_commandStack;
        /// <summary>
        /// The equality check stops a repeated assignment from subscribing twice. Unsubscribing the
        /// old stack first stops it from updating this control after replacement. Assigning null
        /// disables both buttons.
        /// </summary>
        public ICommandStack CommandStack
        {
            get { return m_commandStack; }

            set
            {
                if(m_commandStack != value)
                {
                    if(m_commandStack != null)
                    {
                        m_commandStack.UndoNameChanged -= new StatusChangedEventHandler(Command_UndoNameChanged);
                        m_commandStack.RedoNameChanged -= new StatusChangedEventHandler(Command_RedoNameChanged);
                        m_commandStack.UndoPosibleChanged -= new StatusChangedEventHandler(Command_UndoPosibleChanged);
                        m_commandStack.RedoPosibleChanged -= new StatusChangedEventHandler(Command_RedoPosibleChanged);
                    }
                    m_commandStack = value;
                    if(m_commandStack != null)
                    {
                        m_commandStack.UndoNameChanged += new StatusChangedEventHandler(Command_UndoNameChanged);
                        m_commandStack.RedoNameChanged += new StatusChangedEventHandler(Command_RedoNameChanged);
                        m_commandStack.UndoPosibleChanged += new StatusChangedEventHandler(Command_UndoPosibleChanged);
                        m_commandStack.RedoPosibleChanged += new StatusChangedEventHandler(Command_RedoPosibleChanged);

                        // The change events only fire on later changes, so the buttons are synced
                        // by hand right after subscribing.
                        Command_RedoNameChanged(m_commandStack);
                        Command_RedoPosibleChanged(m_commandStack);
                        Command_UndoNameChanged(m_commandStack);
                        Command_UndoPosibleChanged(m_commandStack);
                    }
                    else btn_redo.IsEnabled = btn_undo.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Detaches the key handler from the old parent's window and attaches it to the current
        /// one. If the control moves within the same window, it ends up with one subscription
        /// instead of two.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if(oldParent != null)
            {
                Window parentWindow = Window.GetWindow(oldParent);
                if(parentWindow != null)
                {
                    parentWindow.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(Window_PreviewKeyDown);
                }
            }
            Window win = Window.GetWindow(this);
            if(win != null)
            {
                win.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(Window_PreviewKeyDown);
            }
            base.OnVisualParentChanged(oldParent);
        }
        /// <summary>
        /// PreviewKeyDown tunnels from the window down, so a shortcut is seen before the focused
        /// child. Setting Handled keeps the child from also getting the key.
        /// </summary>
        void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (m_commandStack != null)
            {
                // The Ctrl state is read from the keyboard because e.Key only holds the letter.
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    // If undo is not possible, Ctrl+Z is left unhandled and reaches other
                    // controls.
                    if (e.Key == Key.Z && m_commandStack.UndoPosible)
                    {
                        m_commandStack.Undo();
                        e.Handled = true;
                    }
                    if (e.Key == Key.Y && m_commandStack.RedoPosible)
                    {
                        m_commandStack.Redo();
                        e.Handled = true;
                    }
                }
            }
        }

        private void btn_undo_Click(object sender, RoutedEventArgs e)
        {
            m_commandStack.Undo();
        }

        private void btn_redo_Click(object sender, RoutedEventArgs e)
        {
            m_commandStack.Redo();
        }

        /// <summary>
        /// Each handler reads from the stack that raised the event, so the buttons always reflect
        /// that stack's current state.
        /// </summary>
        void Command_RedoPosibleChanged(ICommandStack sender)
        {
            btn_redo.IsEnabled = sender.RedoPosible;
        }

        void Command_UndoPosibleChanged(ICommandStack sender)
        {
            btn_undo.IsEnabled = sender.UndoPosible;
        }

        void Command_RedoNameChanged(ICommandStack sender)
        {
            SetTooltip(btn_redo, sender.RedoName);
        }

        void Command_UndoNameChanged(ICommandStack sender)
        {
            SetTooltip(btn_undo, sender.UndoName);
        }

        /// <summary>
        /// Null, empty or whitespace-only text clears the tooltip rather than showing an empty
        /// popup. For example, " " gives null and "Delete item" gives a tooltip.
        /// </summary>
        static void SetTooltip(FrameworkElement control, string text)
        {
            if(!string.IsNullOrWhiteSpace(text))
            {
                control.ToolTip = new ToolTip()
                {
                    Content = text,
                };
            }
            else
            {
                control.ToolTip = null;
            }
        }
    }
}
