/*
 * Binds a callback to a button's Click event for the handler's lifetime: the constructor
 * subscribes, each click runs the callback, and Dispose detaches it.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    public class ButtonClickHandler : IDisposable
    {
        private readonly ButtonBase m_button;
        private readonly Action m_clickCallback;

        public ButtonClickHandler(ButtonBase button, Action clickCallback)
        {
            this.m_button = button;
            this.m_clickCallback = clickCallback;
            button.Click += Button_Click;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            this.m_clickCallback();
        }

        public void Dispose()
        {
            // After this, clicks no longer run the callback and the button no longer references
            // this handler.
            m_button.Click -= Button_Click;
        }
    }
}
