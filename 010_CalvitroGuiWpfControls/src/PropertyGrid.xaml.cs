/*
 * Shows a grid of property rows and, below it, a description box for the row last clicked. A
 * preview click on the rows grid is mapped to a row, and the row's binder is taken from the Tag of
 * the column-0 Grid in that row. That binder's description is then formatted into the text block.
 * On Loaded the control also attaches to its hosting window's Closing event, so closing the window
 * disposes the binding behavior, detaches the handler and raises Closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for PropertyGrid.xaml
    /// </summary>
    public partial class PropertyGrid : UserControl, IDisposable
    {
        /// <summary>
        /// Disposed and set to null by Dispose; nothing else in this class reads it.
        /// </summary>
        internal IDisposable m_bindingBehavior;
        /// <summary>
        /// Display name of the last clicked row with its order suffix stripped; it keeps its old
        /// value when a click hits no binder.
        /// </summary>
        internal string m_lastSelectedNodeName;

        public event Action<Control> Closing;

        /// <summary>
        /// Window currently subscribed for Closing, kept so the handler can be moved when Loaded
        /// finds a different window.
        /// </summary>
        private Window m_window;

        /// <summary>
        /// Fraction of the width given to the names column, read back as the ratio of the two
        /// column width values; the setter clamps to 0.1..0.9, so 0.95 gives star widths 0.9 and
        /// 0.1 and reads back as 0.9.
        /// </summary>
        public double SplitterPosition
        {
            get
            {
                var leftLength = m_columnNames.Width.Value;
                var rightLength = m_columnValues.Width.Value;
                return leftLength / (leftLength + rightLength);
            }
            set
            {
                double splitterPosition = Math.Max(0.1, Math.Min(0.9, value));
                m_columnNames.Width = new GridLength(splitterPosition, GridUnitType.Star);
                m_columnValues.Width = new GridLength(1.0 - splitterPosition, GridUnitType.Star);
                InvalidateArrange();
            }
        }

        public PropertyGrid()
        {
            InitializeComponent();

            m_propertiesGrid.PreviewMouseLeftButtonDown += PropertiesGrid_PreviewMouseLeftButtonDown;
            Loaded += PropertyControl_Loaded;
        }

        private void PropertyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is re-parented, so the old window's handler
            // is removed before the new one is hooked, which avoids duplicate or stale
            // subscriptions.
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

        void WindowClosingHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Disposal runs before Closing listeners are told, so they see the control already
            // detached.
            Dispose();

            OnClosing();
        }

        private void OnClosing()
        {
            Closing?.Invoke(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        private void PropertiesGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as System.Windows.Controls.Grid;

            var mousePosition = Mouse.GetPosition(grid);
            double topEdge = 0.0;
            IPropertyGridPropertyBinder binder = null;
            int rowIndex = 0;
            // Row bounds are rebuilt by summing ActualHeight; with rows of 20 px, Y = 45 falls in
            // row 2 (40..60), and Y = 20 matches row 0 because both edges are inclusive and the
            // first hit wins.
            foreach (System.Windows.Controls.RowDefinition rowDefinition in grid.RowDefinitions)
            {
                var bottomEdge = topEdge + rowDefinition.ActualHeight;

                if (mousePosition.Y >= topEdge && mousePosition.Y <= bottomEdge)
                {
                    foreach (UIElement element in grid.Children)
                    {
                        if (element is System.Windows.Controls.Grid &&
                            System.Windows.Controls.Grid.GetRow(element) == rowIndex && System.Windows.Controls.Grid.GetColumn(element) == 0)
                        {
                            binder = (element as System.Windows.Controls.Grid).Tag as IPropertyGridPropertyBinder;
                            break;
                        }
                    }

                    break;
                }
                topEdge = bottomEdge;
                rowIndex++;
            }

            // A click below the last row, or in a row without a tagged column-0 Grid, passes null,
            // which clears the description.
            SetCurrentBinder(binder);
        }

        internal void SetCurrentBinder(IPropertyGridPropertyBinder binder)
        {
            string description = string.Empty;
            if (binder != null)
            {
                m_lastSelectedNodeName = SortSuffixHelper.RemoveOrderNumber(binder.DisplayName);

                var propertyDescription = binder.GetDescription();
                if (!string.IsNullOrWhiteSpace(propertyDescription))
                {
                    description = propertyDescription;
                }
            }

            // The box is reset first so that an empty or whitespace description leaves it blank
            // with no highlight.
            m_tb_description.Text = string.Empty;
            m_tb_description.Background = null;
            if (!string.IsNullOrWhiteSpace(description))
            {
                FormatedTextHelper.AppendFormatedInlines(m_tb_description, description);
                m_tb_description.Background = Application.Current.Resources["BackgroundSelectedInactive"] as SolidColorBrush;
            }
        }

        public void Dispose()
        {
            if (m_bindingBehavior != null)
            {
                m_bindingBehavior.Dispose();
            }
            m_bindingBehavior = null;

            if (m_window != null)
            {
                m_window.Closing -= WindowClosingHandler;
            }
        }
    }
}
