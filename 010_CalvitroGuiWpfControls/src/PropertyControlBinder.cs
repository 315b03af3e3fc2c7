/*
 * Attaches an IDatabinder to a PropertyControl by rebuilding the control's grid. The grid gets an
 * optional value-icon column, the star-sized text box, a dropdown button when the value is
 * editable and has standard values, one button per editor, and a validation icon laid over the
 * text box. The text box's text is bound to an adapter that converts between the binder's value
 * and a string. Key, text and value-change handlers drive filtering, choosing and committing
 * values. Every refresh goes through UpdateLayout, and the behavior stays active until it is
 * disposed or the control raises Closing, which commits the current text first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Calvitro.Validation;
using Calvitro.Gui.Wpf.Controls.DatabindingFormats;
using Grid = System.Windows.Controls.Grid;
using Visibility = System.Windows.Visibility;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class PropertyControlBinder
    {
        /// <summary>
        /// Raising Closing first makes any behavior already attached to this control commit its
        /// text and dispose before the grid is rebuilt. Disposing the returned object detaches the
        /// binding; with disposeBinder it also disposes the binder.
        /// </summary>
        public static IDisposable BindTo(this PropertyControl control, IDatabinder binder, bool disposeBinder = true)
        {
            control.ResetData();
            return new BindingBehavior(control, binder, disposeBinder);
        }

        private class BindingBehavior : IDisposable
        {

            private readonly IDatabinder m_binder;

            private readonly PropertyControl m_control;

            private readonly BindingAdapter m_bindingAdapter;

            /// <summary>
            /// When true, Dispose also disposes the binder, so this behavior owns it.
            /// </summary>
            private readonly bool m_disposeBinder;
            /// <summary>
            /// An optional service that draws an 18 by 18 icon for the current value.
            /// </summary>
            private readonly IDatabindingServiceDrawValue m_drawService;
            private readonly DrawingPanel m_drawValuePanel;
            /// <summary>
            /// Holds the value icon; UpdateLayout sets its width to 18 or 0 depending on whether a
            /// drawing exists.
            /// </summary>
            private readonly ColumnDefinition m_drawingValueColumn;

            /// <summary>
            /// Optional; when present, each refresh validates the value and shows the result as an
            /// overlaid icon.
            /// </summary>
            private readonly IDatabindingServiceValidation m_validationService;
            private readonly DrawingPanel m_validationPanel;

            /// <summary>
            /// These text box brushes are captured before anything changes and restored on Dispose.
            /// The foreground is also the fallback when a format service supplies none.
            /// </summary>
            private readonly Brush m_backgroundBrushBefore;
            private readonly Brush m_foregroundBrushBefore;
            private readonly Brush m_borderBrushBefore;
            private readonly IDropdownService m_dropDownService;

            /// <summary>
            /// The popup and its list exist only when the value is editable and standard values are
            /// supported; the handlers that use them check for null or only run in that case.
            /// </summary>
            private Popup m_popup;
            private ListBox m_popupPanel;

            #region IDisposable Members

            public BindingBehavior(PropertyControl control, IDatabinder binder, bool disposeBinder)
            {
                m_control = control;
                m_backgroundBrushBefore = m_control.m_textBox.Background;
                m_foregroundBrushBefore = m_control.m_textBox.Foreground;
                m_borderBrushBefore = m_control.m_textBox.BorderBrush;

                m_binder = binder;
                // This is registered here and unregistered in Dispose with the same instance.
                m_binder.ServiceRegistry.Register<IDropdownService>(m_dropDownService = new DropDownService(m_control.m_textBox));

                // Any previous layout is discarded, including buttons from an earlier binding; the
                // text box is added back below.
                m_control.m_grid.Children.Clear();
                m_control.m_grid.ColumnDefinitions.Clear();

                m_drawService = m_binder.ServiceRegistry.GetService<IDatabindingServiceDrawValue>();
                if (m_drawService != null)
                {
                    m_drawValuePanel = new DrawingPanel
                                        {
                                            VerticalAlignment = VerticalAlignment.Center,
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            SnapsToDevicePixels = true,
                                            ContentWidth = 18,
                                            ContentHeight = 18
                                        };
                    // The width starts at the default and is set to 18 or 0 by the first
                    // UpdateLayout call.
                    m_control.m_grid.ColumnDefinitions.Add(m_drawingValueColumn = new ColumnDefinition());
                    m_control.m_grid.Children.Add(m_drawValuePanel);
                }

                // The text box column is 1 when a value-icon column exists and 0 otherwise; the
                // validation panel reuses this index.
                int textBoxIndex = m_control.m_grid.ColumnDefinitions.Count;
                Grid.SetColumn(m_control.m_textBox, textBoxIndex);
                m_control.m_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                m_control.m_grid.Children.Add(m_control.m_textBox);

                m_disposeBinder = disposeBinder;
                m_bindingAdapter = new BindingAdapter(m_binder);
                // The adapter is the binding source. WPF binds Text two-way by default and updates
                // the source on lost focus, so leaving the text box also pushes the typed text
                // through the adapter's setter.
                m_control.m_textBox.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = m_bindingAdapter });

                // The assignment sits inside the condition: the text box takes the binder's
                // read-only state, and the dropdown is only built for an editable value.
                if (!(m_control.m_textBox.IsReadOnly = m_binder.IsReadOnly))
                {
                    if (m_binder.StandardValuesSupported)
                    {
                        m_popupPanel = new ListBox();
                        m_popupPanel.PreviewMouseUp += PopupPanel_MouseUp;

                        // StaysOpen false lets a click outside close the popup. Focusable false
                        // keeps keyboard focus in the text box while typing filters the list.
                        m_popup = new Popup
                                      {
                                          StaysOpen = false,
                                          Focusable = false,
                                          PopupAnimation = PopupAnimation.None,
                                          AllowsTransparency = true,
                                          MaxHeight = 600,
                                          MinHeight = 25,
                                          Child = m_popupPanel,
                                      };


                        var comboButton = new Button
                                              {
                                                  Focusable = false,
                                              };
                        // The button takes the next free column at a fixed 13 pixels, and its
                        // glyph is drawn for a 13 by 20 area in the text box's current foreground.
                        Grid.SetColumn(comboButton, m_control.m_grid.ColumnDefinitions.Count);
                        m_control.m_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(13) });
                        comboButton.Content = PropertyControl.CreateDropdownImage(new Size(13, 20), m_control.m_textBox.Foreground);
                        m_control.m_grid.Children.Add(comboButton);

                        new ButtonClickHandler(comboButton, DropDownButton_Click);
                        // A double-click cycles through the standard values without opening the
                        // popup.
                        m_control.m_textBox.MouseDoubleClick += TextBox_MouseDoubleClick;

                    }
                }

                // Each editor gets its own 15 pixel column after the text box and dropdown
                // columns. The button's Tag holds the editor, and a click calls its EditValue.
                if (!m_binder.IsReadOnly && m_binder.Editors != null)
                {
                    foreach (var editor in m_binder.Editors)
                    {
                        m_control.m_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(15) });
                        var button = new Button()
                                         {
                                             Focusable = false,
                                             Tag = editor,
                                             Content = editor.ButtonContent(new Size(13, 20), m_control.m_textBox.Foreground),
                                         };
                        Grid.SetColumn(button, m_control.m_grid.ColumnDefinitions.Count-1);
                        m_control.m_grid.Children.Add(button);
                        new ButtonClickHandler(button, () => editor.EditValue());
                    }
                }

                if (m_binder.IsReadOnly)
                {
                    m_control.m_textBox.Foreground = new CalvitroDataGrid2.FormatScheme().ReadOnlyForeground;
                    m_control.m_textBox.Background = new CalvitroDataGrid2.FormatScheme().ReadOnlyBackground;
                }

                m_validationService = m_binder.ServiceRegistry.GetService<IDatabindingServiceValidation>();
                if (m_validationService != null)
                {
                    // The validation panel stays hidden until UpdateLayout finds a failing result.
                    // It shares the text box column and is right-aligned, so the icon sits over
                    // the right end of the text.
                    m_validationPanel = new DrawingPanel
                                            {
                                                Visibility = Visibility.Hidden,
                                                HorizontalAlignment = HorizontalAlignment.Right,
                                                VerticalAlignment = VerticalAlignment.Center,
                                                SnapsToDevicePixels = true
                                            };
                    
                    Grid.SetColumn(m_validationPanel, textBoxIndex);
                    m_control.m_grid.Children.Add(m_validationPanel);
                }

                // The first refresh sets the icon, fonts, brushes, validation state and tooltip
                // before any change event arrives.
                UpdateLayout();

                // Handlers are attached only after the initial refresh, and Dispose removes each
                // of them.
                m_binder.ValueUpdated += Binder_ValueUpdated;
                m_control.m_textBox.TextChanged += Textbox_TextChanged;
                m_control.Closing += Control_Closing;
                m_control.SizeChanged += Control_SizeChanged;
                m_control.KeyDown += Control_KeyDown;
                m_control.PreviewKeyDown += Control_PreviewKeyDown;

                m_control.IsDropdownOpenCallback += Control_IsDropdownOpenCallback;
            }

            /// <summary>
            /// Backs PropertyControl.IsDropdownOpen; it is false when no dropdown was built.
            /// </summary>
            private bool Control_IsDropdownOpenCallback()
            {
                return m_popup != null && m_popup.IsOpen;
            }

            /// <summary>
            /// Puts the text box back as it was before binding: handlers removed, captured brushes
            /// restored, regular weight and normal style. Removing the double-click handler does
            /// nothing when it was never added. The grid contents stay as they are.
            /// </summary>
            public void Dispose()
            {
                m_binder.ValueUpdated -= Binder_ValueUpdated;
                m_control.Closing -= Control_Closing;
                m_control.SizeChanged -= Control_SizeChanged;
                m_control.KeyDown -= Control_KeyDown;
                m_control.PreviewKeyDown -= Control_PreviewKeyDown;
                m_control.m_textBox.TextChanged -= Textbox_TextChanged;
                m_control.m_textBox.MouseDoubleClick -= TextBox_MouseDoubleClick;
                m_control.IsDropdownOpenCallback -= Control_IsDropdownOpenCallback;

                m_control.m_textBox.Foreground = m_foregroundBrushBefore;
                m_control.m_textBox.Background = m_backgroundBrushBefore;
                m_control.m_textBox.BorderBrush = m_borderBrushBefore;
                m_control.m_textBox.FontWeight = FontWeights.Regular;
                m_control.m_textBox.FontStyle = FontStyles.Normal;
                m_binder.ServiceRegistry.Unregister<IDropdownService>(m_dropDownService);

                if (m_disposeBinder)
                {
                    m_binder.Dispose();
                }
            }

            #endregion

            /// <summary>
            /// Sets the standard value after the current one and wraps to the first. With A, B, C:
            /// current B sets C. Current C ends the loop with no successor, so A is set. A current
            /// value not in the list also gives A. With no standard values nothing is set and the
            /// event stays unhandled.
            /// </summary>
            private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
            {
                if (m_binder.StandardValuesSupported)
                {
                    bool found = false;
                    bool found2 = false;
                    object first = null;
                    var currentValue = m_binder.GetValue();
                    foreach (var value in m_binder.GetStandardValues())
                    {
                        // found2 means the previous item equalled the current value, so this item
                        // is its successor.
                        if (found2)
                        {
                            m_binder.SetValue(value);
                            e.Handled = true;
                            return;
                        }
                        if (!found)
                        {
                            found = true;
                            first = value;
                        }
                        if (Equals(currentValue, value))
                        {
                            found2 = true;
                        }
                    }

                    if (found)
                    {
                        m_binder.SetValue(first);
                        e.Handled = true;
                    }
                }
            }

            private void PopupPanel_MouseUp(object sender, MouseButtonEventArgs e)
            {
                // The event source may be a label inside an item's grid, so the walk climbs the
                // visual tree until it reaches an element that is itself a list item. A click
                // outside every item, such as on a scroll bar, finds none and leaves the popup
                // open.
                var element = e.Source as UIElement;
                while (element != null)
                {
                    if (m_popupPanel.Items.Contains(element))
                    {
                        m_binder.SetValue((element as FrameworkElement).Tag);
                        m_popup.IsOpen = false;
                        e.Handled = true;
                        return;
                    }
                    element = VisualTreeHelper.GetParent(element) as UIElement;
                }
            }

            private void DropDownButton_Click()
            {
                if (!m_popup.IsOpen)
                {
                    // With empty text and no filter every value is listed. Each value scores 6 in
                    // PerformDropdown, so the first one is preselected unless some value equals
                    // the empty string.
                    PerformDropdown(string.Empty, null);

                    m_popup.IsOpen = true;
                    // The minimum width is set after opening, so the list is at least as wide as
                    // the text box.
                    m_popup.MinWidth = m_control.m_textBox.RenderSize.Width;
                }
            }

            private void Textbox_TextChanged(object sender, TextChangedEventArgs e)
            {
                // Any text change updates the placeholder and closes the popup, including a change
                // made by the binding after a value is set.
                UpdateBackground();
                if (m_popup != null)
                {
                    m_popup.IsOpen = false;
                }
                // Filtering only follows typing: exactly one change of one added or one removed
                // character, while the text box has focus and a dropdown exists. A paste of
                // several characters leaves the popup closed.
                if (e != null && e.Changes.Count == 1 && m_control.m_textBox.IsFocused && m_popupPanel != null)
                {
                    var change = e.Changes.First();
                    if (change.AddedLength == 1 || change.RemovedLength == 1)
                    {
                        var tb = sender as TextBox;
                        var text = tb.Text;
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            Func<string, bool> filter = null;
                            if (!string.IsNullOrEmpty(text))
                            {
                                // A case-insensitive substring match on each value's converted
                                // string.
                                filter = textValue => textValue.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
                            }
                            var match = PerformDropdown(text, filter);

                            m_popup.MinWidth = 25;
                            // With Red, Green and Grey, typing "Gr" lists Green and Grey and opens
                            // the popup. The text "Red" lists only Red, which equals the text, so
                            // the popup stays closed. The minimum width drops to 25, so the width
                            // is no longer tied to the text box.
                            m_popup.IsOpen = m_popupPanel.Items.Count > 1 || (m_popupPanel.Items.Count == 1 && !match);
                        }
                    }
                }
            }

            /// <summary>
            /// Created lazily by UpdateBackground and kept for the lifetime of the behavior.
            /// </summary>
            private TextBlock m_backgroundTextblock;
            private Brush m_backgroundBrush;
            /// <summary>
            /// Shows grey placeholder text behind the text box. When the text box is empty, the
            /// binder's empty-value text is used. A background-text service that returns true
            /// overrides both the text and the horizontal alignment, even when the box is not
            /// empty.
            /// </summary>
            private void UpdateBackground()
            {
                var backgroundText = string.Empty;
                System.Windows.Media.AlignmentX alignX = System.Windows.Media.AlignmentX.Left;
                if (string.IsNullOrEmpty(m_control.m_textBox.Text))
                {
                    backgroundText = m_binder.GetEmptyValueText();
                }

                var service = m_binder.ServiceRegistry.GetService<IDatabindingServiceBackgroundText>();
                if (service != null)
                {
                    string serviceBackgroundText;
                    System.Windows.Media.AlignmentX serviceAlignX;
                    if (service.TryGetBackgroundText(m_binder, out serviceBackgroundText, out serviceAlignX))
                    {
                        backgroundText = serviceBackgroundText;
                        alignX = serviceAlignX;
                    }
                }

                // The text block and its VisualBrush are created once, the first time there is
                // visible text, and they replace the text box background. Stretch None keeps the
                // text at its natural size. After that the text is set on every call, including to
                // empty, which blanks it.
                if (!string.IsNullOrWhiteSpace(backgroundText) && m_backgroundTextblock == null)
                {
                    // use VisualBrush to size text nicely and min. WPF fuss ;-)
                    m_backgroundTextblock = new TextBlock
                                                {
                                                    Foreground = System.Windows.Media.Brushes.Gray,
                                                    Margin = new Thickness(5, 1, 1, 1),
                                                };
                    m_backgroundBrush = new VisualBrush()
                                            {
                                                AlignmentX = System.Windows.Media.AlignmentX.Left,
                                                AlignmentY = System.Windows.Media.AlignmentY.Center,
                                                Stretch = System.Windows.Media.Stretch.None,
                                                Visual = m_backgroundTextblock,
                                            };
                    m_control.m_textBox.Background = m_backgroundBrush;
                }
                if (m_backgroundTextblock != null)
                {
                    m_backgroundTextblock.Text = backgroundText;
                    (m_backgroundBrush as VisualBrush).AlignmentX = alignX;
                }
            }

            /// <summary>
            /// Refills the list with the standard values that pass the filter and preselects the
            /// best fit for text. It returns whether any listed value's string equals text exactly,
            /// case-sensitively.
            /// </summary>
            private bool PerformDropdown(string text, Func<string, bool> filter)
            {
                m_popup.PlacementTarget = m_control.m_textBox;
                m_popupPanel.Items.Clear();
                m_popupPanel.SelectedItem = null;

                bool match = false;
                FrameworkElement choosen = null;
                int choosenValue = 0;

                foreach (var value in m_binder.GetStandardValues())
                {
                    var v = m_binder.ConvertToString(value);
                    
                    if ((filter == null) || (filter(v)))
                    {
                        match |= v == text;

                        Label label;

                        FrameworkElement newItem;

                        var newLabel = new Label{Content = v, Margin = new Thickness(2,0,0,0)};

                        newItem = label = newLabel;
                        var drawService = m_binder.ServiceRegistry.GetService<IDatabindingServiceDrawValue>();
                        // When the draw service returns a drawing, the item becomes a two-column
                        // grid with an 18 pixel icon followed by the label.
                        if (drawService != null)
                        {
                            var drawing = drawService.DrawValue(value, new Size(18, 18));
                            if (drawing != null)
                            {
                                var drawingPanel = new DrawingPanel{Drawing = drawing, SnapsToDevicePixels = true};
                                drawingPanel.Width = 18;
                                var g = new Grid
                                            {
                                                RowDefinitions =
                                                    {
                                                        new RowDefinition()
                                                    }
                                            };
                                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18) });
                                g.ColumnDefinitions.Add(new ColumnDefinition());
                                g.Children.Add(drawingPanel);
                                Grid.SetColumn(label, 1);
                                g.Children.Add(label);
                               
                                newItem = g;
                            }
                        }
                        // The Tag keeps the original value rather than its string, so choosing an
                        // item sets the value directly.
                        newItem.Tag = value;

                        // Exact equality scores int.MaxValue. Otherwise, a value at least as long
                        // as text scores 1 for a case-insensitive prefix, 5 more if the case
                        // matches, 10 more if its length equals text's, and 0 with no prefix. The
                        // first eligible value is taken even at 0; after that only a strictly
                        // higher score replaces it. Values shorter than text are never chosen.
                        // Example: text "gr" with Grey then green gives Grey 1 and green 6, so
                        // green is selected.
                        if (v == text)
                        {
                            choosen = newItem;
                            choosenValue = int.MaxValue;
                        }
                        else
                            if (text.Length <= v.Length)
                            {
                                var substid = v.Substring(0, text.Length);
                                int sel = 0;
                                if (substid.Equals(text, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    sel = 1;
                                    if (substid.Equals(text, StringComparison.CurrentCulture))
                                        sel = sel + 5;
                                    if (v.Length == substid.Length)
                                        sel = sel + 10;
                                }
                                if ((choosen == null) || (sel > choosenValue))
                                {
                                    choosen = newItem;
                                    choosenValue = sel;
                                }
                            }

                        m_popupPanel.Items.Add(newItem);
                    }
                }

                if (choosen != null)
                {
                    m_popupPanel.SelectedItem = choosen;
                }

                return match;
            }

            private void DropdownItem_MouseDown(object sender, MouseButtonEventArgs e)
            {
                m_binder.SetValue((sender as FrameworkElement).Tag);
                m_popup.IsOpen = false;
                e.Handled = true;
            }

            private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
            {
                UpdateLayout();
            }

            /// <summary>
            /// Up and Down move the selection within an open popup of at least two items and stop
            /// at either end without wrapping. With the popup closed they move keyboard focus to
            /// the neighbouring control instead. With an open popup that has no selection or only
            /// one item, neither branch handles the key.
            /// </summary>
            private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
            {
                // next value in popup or move to next control
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    if (m_popup != null && m_popup.IsOpen && m_popupPanel.SelectedItem != null && m_popupPanel.Items.Count > 1)
                    {
                        var index = m_popupPanel.Items.IndexOf(m_popupPanel.SelectedItem);
                        if (e.Key == Key.Up)
                        {
                            if (index > 0)
                            {
                                m_popupPanel.SelectedItem = m_popupPanel.Items[index - 1];
                            }
                        }
                        else
                        {
                            if (index < m_popupPanel.Items.Count - 1)
                            {
                                m_popupPanel.SelectedItem = m_popupPanel.Items[index + 1];
                            }
                        }
                        e.Handled = true;
                        return;
                    }
                }
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    if (m_popup == null || !m_popup.IsOpen)
                    {
                        if (e.Key == Key.Down)
                        {
                            m_control.m_textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                        }
                        else if (e.Key == Key.Up)
                        {
                            m_control.m_textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                        }
                        e.Handled = true;
                        return;
                    }
                }

                // On an editable value, Delete resets the binder to its default. The key is not
                // marked handled, so the text box still receives it.
                if (e.Key == Key.Delete && !m_binder.IsReadOnly)
                {
                    m_binder.SetDefaultValue();
                }
            }

            private void Control_KeyDown(object sender, KeyEventArgs e)
            {
                // select dropdown value
                if (e.Key == Key.Tab || e.Key == Key.Enter || e.Key == Key.Return)
                {
                    // Tab, Enter or Return with an open popup and a selection set the selected
                    // item's stored value and close the popup.
                    if (m_popup != null && m_popup.IsOpen && m_popupPanel.SelectedItem != null && m_popupPanel.Items.Count > 0)
                    {
                        m_binder.SetValue((m_popupPanel.SelectedItem as FrameworkElement).Tag);
                        m_popup.IsOpen = false;
                        e.Handled = true;
                        return;
                    }
                }

                if (!m_binder.IsReadOnly)
                {
                    // set value from textbox
                    if (e.Key == Key.Enter || e.Key == Key.Return)
                    {
                        m_bindingAdapter.Value = m_control.m_textBox.Text;
                        e.Handled = true;
                        return;
                    }
                    // Escape discards edits by reloading the value from the binder.
                    if (e.Key == Key.Escape)
                    {
                        m_binder.Refresh();
                        e.Handled = true;
                        return;
                    }
                }
            }

            /// <summary>
            /// Tells the text binding to reread Value, then refreshes everything else that depends
            /// on the value.
            /// </summary>
            private void Binder_ValueUpdated(RefreshProperties refresh = RefreshProperties.Repaint)
            {
                m_bindingAdapter.OnPropertyChanged();
                UpdateLayout();
            }

            /// <summary>
            /// Recomputes all visuals from the binder's current value; it runs on construction, on
            /// each value update and on each size change.
            /// </summary>
            private void UpdateLayout()
            {
                if (m_drawService != null)
                {
                    // The column collapses to 0 when the draw service returns no drawing for the
                    // value.
                    m_drawValuePanel.Drawing = m_drawService.DrawValue(m_binder.GetValue(), new Size(m_drawValuePanel.ContentWidth, m_drawValuePanel.ContentHeight));
                    if (m_drawValuePanel.Drawing !=  null)
                    {
                        m_drawingValueColumn.Width = new GridLength(18);
                    }
                    else
                    {
                        m_drawingValueColumn.Width = new GridLength(0);
                    }
                }

                // Bold and italic only apply when explicitly true. A null foreground falls back to
                // the captured original. A null background falls back to the placeholder brush,
                // which is null until placeholder text has first been shown.
                var format = m_binder.ServiceRegistry.GetService<IDatabindingFormat>();
                if (format != null)
                {
                    if (format.Bold.HasValue && format.Bold.Value)
                    {
                        m_control.m_textBox.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        m_control.m_textBox.FontWeight = FontWeights.Regular;
                    }
                    if (format.Italic.HasValue && format.Italic.Value)
                    {
                        m_control.m_textBox.FontStyle = FontStyles.Italic;
                    }
                    else
                    {
                        m_control.m_textBox.FontStyle = FontStyles.Normal;
                    }
                    if (format.Foreground != null)
                    {
                        m_control.m_textBox.Foreground = format.Foreground;
                    }
                    else
                    {
                        m_control.m_textBox.Foreground = m_foregroundBrushBefore;
                    }
                    if (format.Background != null)
                    {
                        m_control.m_textBox.Background = format.Background;
                    }
                    else
                    {
                        m_control.m_textBox.Background = m_backgroundBrush;
                    }
                }
                UpdateBackground();

                // Puts back the captured border brush, replacing the focus brush set by
                // PropertyControl until focus changes again.
                m_control.BorderBrush = m_borderBrushBefore;

                if (m_validationService != null)
                {
                    // The icon only shows for a non-null result whose state is not Ok and for
                    // which a drawing exists; the tooltip message is set for any non-null result.
                    m_validationPanel.Visibility = Visibility.Hidden;
                    var result = m_validationService.Validate();
                    if (result != null)
                    {
                        m_validationPanel.ToolTip = new ToolTip{ Content = new TextBlock{ Text = result.Message} };
                        m_validationPanel.Drawing = null;
                        if (result.State != ValidationState.Ok)
                        {
                            m_validationPanel.Drawing = ValidationHelper.GetValidationDrawing(result.State);
                            if (m_validationPanel.Drawing != null)
                            {
                                m_validationPanel.ContentWidth = 15;
                                m_validationPanel.ContentHeight = 15;
                                m_validationPanel.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }

                var textBoxControl = m_control.m_textBox;
                var textBoxWidth = textBoxControl.ActualWidth;
                
                // Measuring with unbounded space gives the width the full text needs. When the box
                // is narrower, the whole text becomes its tooltip.
                textBoxControl.Measure(new Size(double.MaxValue, double.MaxValue));
                var textBoxDesiredWidth = textBoxControl.DesiredSize.Width;
                
                if(textBoxWidth < textBoxDesiredWidth)
                {
                    m_control.m_textBox.ToolTip = m_control.m_textBox.Text;
                }
                else
                {
                    m_control.m_textBox.ToolTip = null;
                }

                // All text is selected after each refresh, so the next keystroke replaces the
                // value instead of appending to it.
                m_control.m_textBox.SelectAll();
            }

            /// <summary>
            /// Commits whatever is typed before detaching, so closing the window or rebinding keeps
            /// a pending edit. A conversion failure is reported by the adapter's message box.
            /// </summary>
            private void Control_Closing(Control obj)
            {
                m_bindingAdapter.Value = m_control.m_textBox.Text;
                Dispose();
            }

            /// <summary>
            /// Exposes the binder's value as a string property for the WPF binding and raises
            /// change notification on request.
            /// </summary>
            class BindingAdapter : INotifyPropertyChanged
            {
                private readonly IDatabinder m_binder;


                public BindingAdapter(IDatabinder binder)
                {
                    m_binder = binder;
                }

                public string Value
                {
                    get
                    {
                        return m_binder.ConvertToString(m_binder.GetValue());
                    }
                    // A value equal to the current string is ignored, so pushing back unchanged
                    // text does not call SetFromString. When conversion throws, the message is
                    // shown in a box with a translated caption and no notification is raised, so
                    // the text box keeps the rejected text.
                    set
                    {
                        if (!string.Equals(Value, value))
                        {
                            try
                            {
                                m_binder.SetFromString(value);
                                OnPropertyChanged();
                            }
                            catch (Exception exc)
                            {
                                CalvitroMessageBox.Show(exc.Message,
                                    GlobalTranslatorService.Translate("Fehler"), MessageBoxButton.OK);
                            }
                        }
                    }
                }

                /// <summary>
                /// The behavior also calls this after external value changes; the property name
                /// must stay Value to match the binding path.
                /// </summary>
                public void OnPropertyChanged()
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
                }

                public event PropertyChangedEventHandler PropertyChanged;
            }
        }
    }
}
