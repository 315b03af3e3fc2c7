using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Binds a slider to a number value: moving the slider sets the value, a changed value moves
    /// the slider.
    /// </summary>
    public static class SliderBinder
    {
        public static IDisposable BindTo(Slider slider, IDatabinder binder, bool disposeBinder = true)
        {
            // Both handlers share this flag. It is set while one side writes the other, so the
            // change event that follows does not echo back and loop.
            bool updating = false;
            Action<RefreshProperties> valueUpdated = refresh =>
            {
                // A value that is not IConvertible, null included, leaves the slider where it is.
                if (!updating && binder.GetValue() is IConvertible value)
                {
                    updating = true;
                    slider.Value = value.ToDouble(CultureInfo.InvariantCulture);
                    updating = false;
                }
            };
            RoutedPropertyChangedEventHandler<double> sliderChanged = (sender, e) =>
            {
                if (!updating && !binder.IsReadOnly)
                {
                    updating = true;
                    // Convert.ChangeType cannot target Nullable<T>, so the underlying type is
                    // used. A slider double going into an integer type is rounded by Convert.
                    Type type = Nullable.GetUnderlyingType(binder.GetValueType()) ?? binder.GetValueType();
                    binder.SetValue(Convert.ChangeType(e.NewValue, type, CultureInfo.InvariantCulture));
                    updating = false;
                }
            };
            slider.IsEnabled = !binder.IsReadOnly;
            // The current value reaches the slider before ValueChanged is attached, so this first
            // move is not written back to the binder.
            valueUpdated(RefreshProperties.None);
            binder.ValueUpdated += valueUpdated;
            slider.ValueChanged += sliderChanged;
            return new DisposeableByCallback(() =>
            {
                slider.ValueChanged -= sliderChanged;
                binder.ValueUpdated -= valueUpdated;
                if (disposeBinder)
                {
                    binder.Dispose();
                }
            });
        }
    }
}
