/*
 * Header content for a data explorer node: an icon, a name label and a hidden textbox used to
 * rename the node in place through an IDatabinder. The constructors differ in how the icon and
 * label text are made: from a ready drawing, a drawn trace icon or a drawn data set icon. Each
 * must set every field before calling EinstellungenUndEventHändler, which wires the events and
 * fills the panel. A left click on a node that is already selected swaps the label for the
 * textbox. Enter or losing focus writes the text back through the binder, and Escape restores it
 * from the binder. Binder updates refresh both the label and the textbox.
 */
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gamma.Drawings;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calvitro.Gamma
{
    class TreeViewItemEditNameControl : ContentControl
    {
        private readonly TextBlock m_label;
        private readonly TextBox m_textbox;
        private readonly Image m_iconControl;
        private readonly StackPanel m_controlsPanel;
        /// <summary>
        /// Set by InitEditMode so that the next visibility change of the textbox focuses it and
        /// selects its text. Any visibility change clears it again.
        /// </summary>
        private bool m_selectTextbox;
        private readonly IDatabinder m_dataBinder;

        /// <summary>
        /// Icon is supplied ready-made here; when nichtGespeichert is set, " *" is appended to the
        /// label text, while the textbox holds the name itself.
        /// </summary>
        public TreeViewItemEditNameControl(IDatabinder dataBinder, System.Windows.Media.Drawing icon,  Trace trace, int iconGröße, bool nichtGespeichert)
        {
            m_controlsPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            this.Content = m_controlsPanel;

            m_iconControl = new Image()
            {
                Width = iconGröße,
                Height = iconGröße,
                Source = icon.ToImageSource(),
            };

            m_dataBinder = dataBinder;
            String text = "";
            if (nichtGespeichert)
            {
                // A null value from the binder still yields " *", since string concatenation
                // treats null as empty.
                text = (dataBinder.GetValue() as string) + " *";
            }
            else
            {
                text = dataBinder.GetValue() as string;
            }

            m_label = new TextBlock()
            {
                Text = text,
            };

            m_textbox = new TextBox()
            {
                BorderThickness = new Thickness(0),
                Text = dataBinder.GetValue() as string,
            };

            EinstellungenUndEventHändler(trace);
        }

        /// <summary>
        /// A marker or limit node: the icon at the size the tree uses for them.
        /// </summary>
        public TreeViewItemEditNameControl(IDatabinder dataBinder, System.Windows.Media.Drawing icon)
            : this(dataBinder, icon, null, 20, false)
        {
        }

        public TreeViewItemEditNameControl(IDatabinder dataBinder, Trace trace)
        {
            int iconGröße =  Properties.Settings.Default.TraceIconGröße;
            
            m_controlsPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            this.Content = m_controlsPanel;

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(iconGröße, iconGröße);

            // The icon is drawn into a square bitmap whose side comes from the TraceIconGröße
            // setting, and the last argument is true for OTDR traces.
            new TraceIconDrawer(trace).DrawIcon(System.Drawing.Graphics.FromImage(bitmap), new System.Drawing.Rectangle(0, 0, iconGröße, iconGröße), trace is TraceOTDR);

            m_iconControl = new Image()
            {
                Width = iconGröße,
                Height = iconGröße,
                Source = bitmap.ToImageSource(),
            };

            m_dataBinder = dataBinder;
            String text = dataBinder.GetValue() as string;
            // With name shortening on, the shown text gets a "..." prefix; the textbox holds the
            // full name.
            if (Properties.Settings.Default.PlotnamenKürzen) text = "..." + ZendazaControls.KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(text, Properties.Settings.Default.MinPlotNamenLänge);
            m_label = new TextBlock()
            {
                Text = text,
            };

            m_textbox = new TextBox()
            {
                BorderThickness = new Thickness(0),
                Text = dataBinder.GetValue() as string,
            };

            EinstellungenUndEventHändler(trace);
        }

        public TreeViewItemEditNameControl(IDatabinder dataBinder, Datensatz datensatz)
        {
            // The OTDR flag for the icon follows the first trace only, so an empty data set counts
            // as not OTDR.
            bool otdr = false;
            if (datensatz.Traces.Count > 0)
                otdr = datensatz.Traces[0] is TraceOTDR;

            int iconGröße = Properties.Settings.Default.DatensatzIconGröße;

            m_controlsPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            this.Content = m_controlsPanel;

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(iconGröße, iconGröße);

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            new DatensatzIconDrawer(datensatz).DrawIcon(System.Drawing.Graphics.FromImage(bitmap), new System.Drawing.Rectangle(0, 0, iconGröße, iconGröße), otdr);

            m_iconControl = new Image()
            {
                Width = iconGröße,
                Height = iconGröße,
                Source = bitmap.ToImageSource(),
            };

            m_dataBinder = dataBinder;
            String text = dataBinder.GetValue() as string;
            
            if (Properties.Settings.Default.PlotnamenKürzen) text = "..." + ZendazaControls.KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(text, Properties.Settings.Default.MinPlotNamenLänge);
            m_label = new TextBlock()
            {
                Text = text,
            };
            
            m_textbox = new TextBox()
            {

                BorderThickness = new Thickness(0),
                Text = dataBinder.GetValue() as string,
            };

            // The label colour follows the first trace. An empty data set passes null, which keeps
            // the default foreground.
            if (datensatz.Traces.Count > 0)
                EinstellungenUndEventHändler(datensatz.Traces[0]);
            else
                EinstellungenUndEventHändler(null);
        }

        private void EinstellungenUndEventHändler(Trace trace)
        {
            IApplication app = Controller.Instance;

            if (trace != null)
            {
                // Colouring needs a trace, so nodes built without one keep the default foreground.
                m_label.Foreground = app.ModusFarbeSetzen(trace);
            }
            // The order of the children puts icon, label and textbox from left to right in the
            // horizontal panel.
            m_controlsPanel.Children.Add(m_iconControl);
            m_controlsPanel.Children.Add(m_label);
            // Both focus events commit the edit; EndEditMode acts only while the textbox is shown,
            // so the second one, or the one raised by Escape collapsing it, does nothing.
            m_textbox.LostFocus += Textbox_LostFocus;
            m_textbox.LostKeyboardFocus += Textbox_LostFocus;
            m_textbox.PreviewKeyDown += Textbox_PreviewKeyDown;
            m_textbox.IsVisibleChanged += Textbox_IsVisibleChanged;
            m_dataBinder.ValueUpdated += Databinder_ValueUpdated;
            // The textbox starts collapsed, so the node shows the label until editing begins.
            m_textbox.Visibility = Visibility.Collapsed;
            m_controlsPanel.Children.Add(m_textbox);
            this.Focusable = false;

            
        }

        private void Textbox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            // Focus is given here rather than in InitEditMode because a collapsed element cannot
            // take keyboard focus. Only once the textbox is visible can it be focused and its text
            // selected.
            if (m_selectTextbox && m_textbox.Visibility == Visibility.Visible)
            {
                m_textbox.Focus();
                m_textbox.SelectAll();
            }
            m_selectTextbox = false;
        }

        private void Textbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                EndEditMode(true);
                // Marking the key handled keeps Enter and Escape from also reaching the tree view.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                EndEditMode(false);
                e.Handled = true;
            }
        }

        private void Textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            //e ist in diesem Fall nicht wichtig. Der Name wird übernommen
            EndEditMode(true);
        }

        private void EndEditMode(bool editName)
        {
            // Outside edit mode the call does nothing, which leaves both the binder and the texts
            // untouched.
            if (m_textbox.Visibility != Visibility.Visible)
            {
                return;
            }
            m_textbox.Visibility = Visibility.Collapsed;
            m_label.Visibility = Visibility.Visible;
            if(editName)
            {
                // The binder receives the raw text. If the binder raises ValueUpdated, the label
                // is refreshed through Databinder_ValueUpdated.
                m_dataBinder.SetFromString(m_textbox.Text);
            }
            else
            {
                // Escape discards the edit by reloading the textbox from the binder, since the
                // label was never changed.
                m_textbox.Text = m_dataBinder.GetValue() as string;
            }
        }

        private void Databinder_ValueUpdated(RefreshProperties obj)
        {
            String text = m_dataBinder.GetValue() as string;
            // The label gets the plain value, so a " *" suffix or "..." shortening from the
            // constructor is not applied here.
            m_label.Text = text;
            m_textbox.Text = text;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The mouse-down bubbles from this header up to its TreeViewItem, so a first click
            // only selects the node. A click on the node that is already selected starts editing
            // instead, and Handled stops the tree from processing that click.
            if (IsSelected(e.OriginalSource as DependencyObject))
            {
                InitEditMode();
                e.Handled = true;
            }
            base.OnMouseLeftButtonDown(e);
        }

        public void InitEditMode()
        {
            if (m_textbox.Visibility != Visibility.Visible)
            {
                m_label.Visibility = Visibility.Collapsed;
                m_textbox.Visibility = Visibility.Visible;
                m_selectTextbox = true;
                // This control has Focusable set to false, so this call does not move focus. The
                // textbox is focused later in Textbox_IsVisibleChanged.
                this.Focus();
            }
        }

        private void Treeview_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            EndEditMode(true);
        }

        private bool IsSelected(DependencyObject source)
        {
            TreeViewItem treeViewItem = null;

            // Climbs the visual tree from the clicked element, keeping the nearest TreeViewItem,
            // until it reaches the owning TreeView or passes the root.
            while (source != null && !(source is TreeView))
            {
                if (treeViewItem == null)
                {
                    treeViewItem = source as TreeViewItem;
                }

                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

                if (source is TreeView)
                {
                    break;
                }
            };

            TreeView treeView = source as TreeView;

            // Equality holds when the tree's items are the TreeViewItem objects themselves. With
            // no TreeView above, both sides are null only when no TreeViewItem was found either.
            return ((treeView != null) ? treeView.SelectedItem : null) == treeViewItem;

        }
    }
}
