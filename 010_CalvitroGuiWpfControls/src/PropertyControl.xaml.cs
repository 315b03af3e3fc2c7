/*
 * Turns a text box inside a grid into a single-value editor and supplies vector glyphs for its
 * buttons. Focus that reaches the control is passed on to the text box, and the control's border
 * brush follows the focus state. On Loaded the control subscribes to the Closing event of the
 * window that now contains it. When that window closes, or when Dispose or ResetData is called,
 * the control raises its own Closing event so that whatever is attached to it can finish and
 * detach. Whether a dropdown is open is answered through a callback that a binding registers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Shapes;
using Calvitro.Gui.Wpf.Controls.DatabindingFormats;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for PropertyControl.xaml
    /// </summary>
    public partial class PropertyControl : IDisposable
    {
        public event Action<Control> Closing;
        private Window m_window;

        /// <summary>
        /// Registered by the binding that owns the dropdown; with no handler attached,
        /// IsDropdownOpen reports false.
        /// </summary>
        internal event Func<bool> IsDropdownOpenCallback;
        public bool IsDropdownOpen => IsDropdownOpenCallback?.Invoke() ?? false;

        public PropertyControl()
        {
            InitializeComponent();

            Loaded += PropertyControl_Loaded;

            Focusable = true;
            // Gaining and losing focus both run the same handler, which recomputes the brush from
            // the current focus state.
            m_textBox.GotFocus += TextBox_GotFocus;
            m_textBox.LostFocus += TextBox_GotFocus;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The selected brush applies while either the text box or the control itself has
            // focus, and the normal brush otherwise; both are looked up as resources.
            BorderBrush = m_textBox.IsFocused || IsFocused ? FindResource("BorderBrushSelected") as Brush : FindResource("BorderBrushNormal") as Brush;
        }

        private void PropertyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can run again after the control is moved to another window, so the
            // subscription moves from the previous window to the current one; a null window leaves
            // nothing subscribed.
            var window = Window.GetWindow(this);
            if (window != m_window)
            {
                if (m_window != null)
                {
                    m_window.Closing -= WindowClosingHandler;
                }
                m_window = window;
                if (m_window != null)
                {
                    m_window.Closing += WindowClosingHandler;
                }
            }
        }

        /// <summary>
        /// Disposing raises Closing through ResetData and drops the window subscription, then
        /// Closing is raised once more.
        /// </summary>
        private void WindowClosingHandler(object sender, CancelEventArgs e)
        {
            Dispose();
            OnClosing();
        }

        private void OnClosing()
        {
            Closing?.Invoke(this);
        }

        /// <summary>
        /// Focus arriving at the control is handed to the text box, so keyboard input goes to the
        /// editor.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            m_textBox.Focus();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            m_textBox.Focus();
        }

        public static UIElement CreateDropdownImage(Size size, Brush brush)
        {
            // The glyph is designed for a 13 by 10 grid and scaled to fit. For 13 by 20, scale is
            // min(1, 2) = 1 and the center is (4.5, 9), which gives a downward triangle at
            // (4.5,10), (8.5,6) and (0.5,6).
            var scale = Math.Min(size.Width / 13, size.Height / 10);
            var center = new Point(size.Width / 2 - 2, size.Height / 2 - 1);
            
            var polygon = new Polygon
                             {
                                 Points =
                                     {
                                         new Point(center.X, center.Y + 1 * scale),
                                         new Point(center.X + 4 * scale, center.Y - 3 * scale),
                                         new Point(center.X - 4 * scale, center.Y - 3 * scale),
                                     },
                                 Fill = brush
                             };
            return polygon;
        }

        public static UIElement CreateModalImage(Size size, Brush brush)
        {
            // Three unit squares at x = -3.5, 0 and 3.5, spanning y 4 to 5 and scaled like the
            // dropdown glyph. The coordinates are centred on the canvas origin, so the left square
            // lies at negative x.
            var result = new Canvas();
            var scale = Math.Min(size.Width / 13, size.Height / 10);
            
            double x = 0;
            
            Polygon polygon; 
            
            x = 0;
            polygon = new Polygon();
            polygon.Points.Add(new Point((x-0.5)*scale, 4 * scale));
            polygon.Points.Add(new Point((x-0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 4 * scale));
            polygon.Fill = brush;
            result.Children.Add(polygon);

            x = -3.5;
            polygon = new Polygon();
            polygon.Points.Add(new Point((x-0.5)*scale, 4 * scale));
            polygon.Points.Add(new Point((x-0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 4 * scale));
            polygon.Fill = brush;
            result.Children.Add(polygon);

            x = 3.5;
            polygon = new Polygon();
            polygon.Points.Add(new Point((x-0.5)*scale, 4 * scale));
            polygon.Points.Add(new Point((x-0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 5 * scale));
            polygon.Points.Add(new Point((x+0.5)*scale, 4 * scale));
            polygon.Fill = brush;
            result.Children.Add(polygon);
            
            return result;
        }

        public void Dispose()
        {
            ResetData();
            if (m_window != null)
            {
                m_window.Closing -= WindowClosingHandler;
            }
        }


        /// <summary>
        /// Raising Closing makes an attached binding commit the typed text and detach; BindTo calls
        /// this before it attaches a new binding.
        /// </summary>
        public void ResetData()
        {
            Closing?.Invoke(this);
        }
    }
}
