/*
 * A WPF number box that is placed on a Canvas through its Left and Top setters, shown or hidden,
 * and two-way bound to a named property of a source object. Typed text is filtered before it is
 * inserted, and the bound value is written to the source both on Enter and on focus loss.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZendazaControls
{
    /// <summary>
    /// A number input box placed on a Canvas and bound to a property of a marker or limit; the value
    /// is written back on Enter and when the box loses focus.
    /// </summary>
    public class EingabeBoxMitBinding : TextBox
    {
        public EingabeBoxMitBinding()
        {
            Width = 70;
            Height = 22;
            PreviewTextInput += EingabeBox_PreviewTextInput;
            KeyDown += EingabeBox_KeyDown;
        }

        public int Left
        {
            set { Canvas.SetLeft(this, value); }
        }

        public int Top
        {
            set { Canvas.SetTop(this, value); }
        }

        public void Visible(bool sichtbar)
        {
            Visibility = sichtbar ? Visibility.Visible : Visibility.Hidden;
        }

        public void Show()
        {
            Visible(true);
        }

        public void Hide()
        {
            Visible(false);
        }

        public void BindToLimitUndMarker(object quelle, string eigenschaft)
        {
            Binding binding = new Binding(eigenschaft)
            {
                Source = quelle,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                ConverterCulture = CultureInfo.CurrentCulture,
            };
            SetBinding(TextProperty, binding);
        }

        public void RemoveBinding()
        {
            BindingOperations.ClearBinding(this, TextProperty);
        }

        /// <summary>
        /// Lets digits, the decimal separators and a minus sign through.
        /// </summary>
        public void EingabeBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char zeichen in e.Text)
            {
                // One disallowed character rejects the whole composition, so "1a" inserts nothing.
                if (!char.IsDigit(zeichen) && zeichen != ',' && zeichen != '.' && zeichen != '-')
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void EingabeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                BindingExpression ausdruck = GetBindingExpression(TextProperty);
                // The expression is null when no binding is set, for example after RemoveBinding,
                // so Enter then does nothing.
                if (ausdruck != null)
                {
                    ausdruck.UpdateSource();
                }
            }
        }
    }
}
