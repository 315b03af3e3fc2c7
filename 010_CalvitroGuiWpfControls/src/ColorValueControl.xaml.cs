/*
 * Pairs a label with a slider and a value editor (pc_value) and binds both to one IDatabinder, so
 * dragging the slider and typing a number edit the same property.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ColorValueControl.xaml
    /// </summary>
    public partial class ColorValueControl : System.Windows.Controls.UserControl
    {
        public string Text
        {
            get
            {
                return lbl_text.Text;
            }
            set
            {
                lbl_text.Text = value;
            }
        }
        public Brush SliderBackground
        {
            get
            {
                return m_slider.Background;
            }
            set
            {
                m_slider.Background = value;
            }
        }

        public ColorValueControl()
        {
            InitializeComponent();
            lbl_text.Text = Text;
            m_slider.VerticalAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Sets the range and step sizes, then binds. TickFrequency equals smallChange, so with
        /// snapping on the thumb stops only on multiples of it; for example, 1 gives whole numbers.
        /// The returned handle disposes both bindings together.
        /// </summary>
        public IDisposable BindTo(IDatabinder binder, double minimum, double maximum, double smallChange, double largeChange, bool snapToSmallChange, bool disposeBinder=true)
        {
            m_slider.Minimum = minimum;
            m_slider.Maximum = maximum;
            m_slider.SmallChange = smallChange;
            m_slider.LargeChange = largeChange;
            m_slider.TickFrequency = smallChange;
            m_slider.IsSnapToTickEnabled = snapToSmallChange;
            var d1=PropertyControlBinder.BindTo(pc_value, binder, disposeBinder);
            var d2=SliderBinder.BindTo(m_slider, binder, disposeBinder);
            return new DisposeableByCallback(delegate
            {
                d1.Dispose();
                d2.Dispose();
            });
        }
    }
}
