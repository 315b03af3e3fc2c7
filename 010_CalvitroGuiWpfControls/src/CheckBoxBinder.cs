/*
 * Links a WPF CheckBox to an IDatabinder in both directions: binder value updates set IsChecked,
 * and the Checked, Unchecked and Indeterminate events write IsChecked back through SetValue. The
 * local updating flag keeps a value pushed in by the binder from being written straight back. The
 * returned IDisposable removes all handlers and, unless disposeBinder is false, disposes the
 * binder.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Binds a check box to a bool or bool? value; with allowThreeState a bool? also shows null.
    /// </summary>
    public static class CheckBoxBinder
    {
        public static IDisposable BindTo(CheckBox checkBox, IDatabinder binder, bool disposeBinder = true, bool allowThreeState = false)
        {
            bool updating = false;
            // Three states only when asked for and the value type is bool?; a plain bool stays
            // two-state.
            checkBox.IsThreeState = allowThreeState && binder.GetValueType() == typeof(bool?);
            // Enabled state is taken once here; the change handler checks IsReadOnly again on
            // every change.
            checkBox.IsEnabled = !binder.IsReadOnly;
            Action<RefreshProperties> valueUpdated = refresh =>
            {
                updating = true;
                // A value that is not a bool gives a null IsChecked.
                checkBox.IsChecked = binder.GetValue() as bool?;
                updating = false;
            };
            RoutedEventHandler checkedChanged = (sender, e) =>
            {
                if (!updating && !binder.IsReadOnly)
                {
                    binder.SetValue(checkBox.IsChecked);
                }
            };
            // Shows the current value before the check box events are hooked, so this first load
            // never calls SetValue.
            valueUpdated(RefreshProperties.None);
            binder.ValueUpdated += valueUpdated;
            checkBox.Checked += checkedChanged;
            checkBox.Unchecked += checkedChanged;
            checkBox.Indeterminate += checkedChanged;
            return new DisposeableByCallback(() =>
            {
                checkBox.Checked -= checkedChanged;
                checkBox.Unchecked -= checkedChanged;
                checkBox.Indeterminate -= checkedChanged;
                binder.ValueUpdated -= valueUpdated;
                if (disposeBinder)
                {
                    binder.Dispose();
                }
            });
        }
    }
}
