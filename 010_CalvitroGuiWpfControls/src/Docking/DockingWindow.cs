using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    /// <summary>
    /// Floating window that holds content torn off a DockContentPanel. While it is moved over the
    /// root panel, the root shows its drop targets; dropping on one docks the content back.
    /// </summary>
    public class DockingWindow : Window
    {
        private readonly DockContentPanel m_rootPanel;
        private IDragService m_dragService;

        public DockingWindow(DockContentPanel rootPanel)
        {
            m_rootPanel = rootPanel;
            ShowInTaskbar = false;
            Title = rootPanel.DefaultDockingWindowTitle;
            Icon = rootPanel.DefaultDockingWindowIcon;
            SourceInitialized += DockingWindow_SourceInitialized;
        }

        private void DockingWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        }

        /// <summary>
        /// Moves the window with the mouse until the button is released.
        /// </summary>
        public void StartDraging()
        {
            Activate();
            try
            {
                DragMove();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Win32Helper.WM_MOVING)
            {
                DragOver(GetMouseScreenPosition());
            }
            else if (msg == Win32Helper.WM_EXITSIZEMOVE)
            {
                Drop(GetMouseScreenPosition());
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Read from the system, because WPF's mouse position is not updated while Windows moves
        /// the window.
        /// </summary>
        private static Point GetMouseScreenPosition()
        {
            CursorPoint point;
            GetCursorPos(out point);
            return new Point(point.X, point.Y);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CursorPoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out CursorPoint point);

        /// <summary>
        /// The presenter under the mouse in the root panel, or null outside of it.
        /// </summary>
        private IDockContentPresenter FindPresenter(Point screenPoint)
        {
            if (PresentationSource.FromVisual(m_rootPanel) == null)
            {
                return null;
            }
            Point point = m_rootPanel.PointFromScreen(screenPoint);
            if (point.X < 0 || point.Y < 0 || point.X > m_rootPanel.ActualWidth || point.Y > m_rootPanel.ActualHeight)
            {
                return null;
            }
            DependencyObject hit = m_rootPanel.InputHitTest(point) as DependencyObject;
            while (hit != null && !(hit is IDockContentPresenter))
            {
                hit = VisualTreeHelper.GetParent(hit);
            }
            return hit as IDockContentPresenter ?? m_rootPanel;
        }

        private void DragOver(Point screenPoint)
        {
            IDockContentPresenter presenter = FindPresenter(screenPoint);
            if (presenter != null)
            {
                m_dragService = m_rootPanel.DragWindwowOver(screenPoint, this, presenter);
            }
            else if (m_dragService != null)
            {
                m_dragService.Dispose();
                m_dragService = null;
            }
        }

        private void Drop(Point screenPoint)
        {
            IDragService dragService = m_dragService;
            m_dragService = null;
            if (dragService == null)
            {
                return;
            }
            DockPosition destinationDock;
            IDockContentPresenter presenter;
            bool dropped = dragService.TryDrop(screenPoint, out destinationDock, out presenter);
            dragService.Dispose();
            if (dropped && Content is DockContentPanel floatingPanel)
            {
                DockContentPanel target = presenter?.Panel ?? dragService.Panel;
                // Content dropped on a docked side joins that side.
                if (destinationDock == DockPosition.Content && presenter != null && presenter != target)
                {
                    destinationDock = presenter.DockPosition;
                }
                foreach (UIElement element in floatingPanel.Children.ToArray())
                {
                    floatingPanel.Children.Remove(element);
                    DockContentPanel.SetDock(element, destinationDock);
                    target.Children.Add(element);
                }
                Close();
            }
        }
    }
}
