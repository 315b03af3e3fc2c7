using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    /// <summary>
    /// The bar between a docked side and the rest. While it is dragged with the left button it
    /// reports the mouse position in the coordinates of its parent.
    /// </summary>
    public class DockContentPanelSplitter : Control
    {
        public event Action<Point> Drag;

        public DockContentPanelSplitter()
        {
            Background = Brushes.Transparent;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            CaptureMouse();
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                Drag?.Invoke(e.GetPosition(VisualTreeHelper.GetParent(this) as IInputElement ?? this));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            base.OnMouseLeftButtonUp(e);
        }
    }
}
