/*
 * Decides from a pointer position and the child's bounds whether a drag moves the child, resizes
 * it from an edge or corner, or does nothing.
 */
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    public delegate MdiChildDragMode MdiChildDragHandler(Point point, Size bounds);

    public enum MdiChildDragMode
    {
        None,
        ResizeTop,
        ResizeBottom,
        ResizeLeft,
        ResizeRight,
        ResizeLeftTop,
        ResizeLeftBottom,
        ResizeRightTop,
        ResizeRightBottom,
        Move
    }
}
