/*
 * Provides a child window for MdiContainer: a templated ContentControl whose state, title and icon
 * live in MdiContainer attached properties. OnApplyTemplate looks up the named caption buttons and
 * wires them to Close, minimize, maximize and restore. Their visibility is recomputed when the
 * template is applied, when the visual parent changes and, through a static handler, whenever
 * MdiContainer reports a state change. A drag callback registered in the constructor tells the
 * container whether a pointer position should move the window, resize it, or leave the input to a
 * control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shell;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Calvitro.Gui.Wpf.Controls
{
    public class MdiWindow : ContentControl
    {
        /// <summary>
        /// Remembers every control passed to AddTitleControl so each can be inserted into the title
        /// panel whenever a template is applied, including controls added before the first
        /// template.
        /// </summary>
        private readonly List<FrameworkElement> m_customTitleControls = new List<FrameworkElement>();
        private StackPanel m_panelTitleControls;

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(MdiWindow), new PropertyMetadata(false));

        /// <summary>
        /// Gates whether the minimize button is shown while hosted in an MdiContainer.
        /// </summary>
        private bool m_minimizeBox = true;
        private Button m_minimizeButton;
        private Button m_maximizeButton;
        private Button m_restoreButton;
        private Button m_closeButton;
        protected Grid m_titleBar;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public WindowState WindowState
        {
            get => MdiContainer.GetState(this);
            set => MdiContainer.SetState(this, value);
        }

        public bool IsActive
        {
            get => (bool)this.GetValue(IsActiveProperty);
            set => this.SetValue(IsActiveProperty, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Title
        {
            get => MdiContainer.GetTitle(this);
            set => MdiContainer.SetTitle(this, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageSource Icon
        {
            get => MdiContainer.GetIcon(this);
            set => MdiContainer.SetIcon(this, value);
        }

        public event System.ComponentModel.CancelEventHandler Closing;
        public event EventHandler Closed;

        /// <summary>
        /// Subscribes once for the type to the static StateChanged event and filters it to
        /// MdiWindow instances, so caption buttons follow state changes made from any source.
        /// </summary>
        static MdiWindow()
        {
            MdiContainer.StateChanged += (d, e) =>
            {
                if (d is MdiWindow that)
                    that.SetWindowBoxesVisibility();
            };
        }

        public MdiWindow()
        {
            // The container calls this with a pointer position and the window size to choose
            // between move, resize and no drag.
            MdiContainer.SetMdiChildDragCallback(this, HandleWindowChrome);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            SetWindowBoxesVisibility();
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Every button is collapsed unless the logical parent is an MdiContainer, and restore and
        /// maximize are mutually exclusive by Maximized state. The null checks cover a template
        /// that lacks a part or has not been applied yet.
        /// </summary>
        private void SetWindowBoxesVisibility()
        {
            var isChild = this.Parent is MdiContainer;
            if (m_minimizeButton != null)
                m_minimizeButton.Visibility = isChild && m_minimizeBox ? Visibility.Visible : Visibility.Collapsed;
            if (m_restoreButton != null)
                m_restoreButton.Visibility = isChild && MdiContainer.GetState(this) == WindowState.Maximized ? Visibility.Visible : Visibility.Collapsed;
            if (m_maximizeButton != null)
                m_maximizeButton.Visibility = isChild && MdiContainer.GetState(this) != WindowState.Maximized ? Visibility.Visible : Visibility.Collapsed;
            if (m_closeButton != null)
                m_closeButton.Visibility = isChild ? Visibility.Visible : Visibility.Collapsed;
        }

        public void AddTitleControl(FrameworkElement control, bool? setHitTestVisible)
        {
            // Null leaves the WindowChrome flag unchanged; true makes the control count as input
            // in HandleWindowChrome, so pressing it does not start a drag.
            if (setHitTestVisible != null)
                WindowChrome.SetIsHitTestVisibleInChrome(control, setHitTestVisible.Value);
            // Before a template exists the panel is null and only the list keeps the control.
            m_panelTitleControls?.Children.Insert(0, control);
            m_customTitleControls.Add(control);
        }

        private MdiChildDragMode HandleWindowChrome(Point point, Size bounds)
        {
            bool inputElementFound = false;
            // Walks from each hit visual up through its ancestors; the first enabled input element
            // marked hit-test visible in chrome ends the search and suppresses dragging.
            VisualTreeHelper.HitTest(this, null, (result) =>
            {
                for (var visual = result.VisualHit; visual != null; visual = VisualTreeHelper.GetParent(visual))
                {
                    if (visual is IInputElement element && element.IsEnabled && WindowChrome.GetIsHitTestVisibleInChrome(element))
                    {
                        inputElementFound = true;
                        return HitTestResultBehavior.Stop;
                    }
                }
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(point));

            if (inputElementFound)
                return MdiChildDragMode.None;

            var ret = MdiChildDrag.ResizeBorder(point, bounds);
            // When ResizeBorder reports nothing, the top 24 units act as a caption: in a 300-wide
            // window, (100, 10) moves the window while (100, 30) returns None.
            if (ret == MdiChildDragMode.None && point.X > 0 && point.X < bounds.Width && point.Y > 0 && point.Y <= 24)
                return MdiChildDragMode.Move;
            return ret;
        }

        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            // Returns null when no part has that name; a part of another type throws
            // InvalidCastException.
            return (T)GetTemplateChild(childName);
        }

        public override void OnApplyTemplate()
        {
            m_closeButton = this.GetRequiredTemplateChild<Button>("btn_close");
            if (m_closeButton != null)
                m_closeButton.Click += (sender, arg) => Close();

            m_minimizeButton = this.GetRequiredTemplateChild<Button>("btn_minimize");
            if (m_minimizeButton != null)
            {
                m_minimizeButton.Click += (sender, arg) => { WindowState = WindowState.Minimized; };
                // This Hidden value is replaced by the SetWindowBoxesVisibility call below.
                m_minimizeButton.Visibility = m_minimizeBox ? Visibility.Visible : Visibility.Hidden;
            }

            m_restoreButton = this.GetRequiredTemplateChild<Button>("btn_restore");
            if (m_restoreButton != null)
                m_restoreButton.Click += (sender, arg) => ToggleWindowState();

            m_maximizeButton = this.GetRequiredTemplateChild<Button>("btn_maximize");
            if (m_maximizeButton != null)
                m_maximizeButton.Click += (sender, arg) => WindowState = WindowState.Maximized;

            m_panelTitleControls = this.GetRequiredTemplateChild<StackPanel>("pnl_titleButtons");
            if (m_panelTitleControls != null)
            {
                // Inserting each at index 0 reproduces AddTitleControl's order, with the most
                // recently added control first.
                foreach (var item in m_customTitleControls)
                    m_panelTitleControls.Children.Insert(0, item);
            }

            m_titleBar = this.GetRequiredTemplateChild<Grid>("titleBar");

            SetWindowBoxesVisibility();

            base.OnApplyTemplate();
        }

        public bool Close()
        {
            // The window must be a direct child of an MdiContainer or a Panel; otherwise nothing
            // is raised and false is returned.
            System.Collections.IList parentChildren = (this.Parent as MdiContainer)?.Children ?? (System.Collections.IList)(this.Parent as Panel)?.Children;
            if (parentChildren != null && parentChildren.Contains(this))
            {
                var ev = new CancelEventArgs(false);
                this.OnClosing(ev);
                if (ev.Cancel)
                    return false;
                // Removal happens only after Closing was not cancelled, and Closed is raised once
                // the window has left its parent.
                parentChildren.Remove(this);
                this.OnClosed(new EventArgs());
                return true;
            }
            return false;
        }

        public void Activate()
        {
            // Does nothing unless the logical parent is an MdiContainer.
            if (this.Parent is MdiContainer parent)
                parent.BringToFront(this);
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            // Throws if called from a thread other than the window's dispatcher thread.
            this.Dispatcher.VerifyAccess();
            Closing?.Invoke(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            this.Dispatcher.VerifyAccess();
            Closed?.Invoke(this, e);
        }

        protected void ToggleWindowState()
        {
            // Any non-maximized state, including Minimized, goes to Maximized.
            if (WindowState != WindowState.Maximized)
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
        }
    }
}
