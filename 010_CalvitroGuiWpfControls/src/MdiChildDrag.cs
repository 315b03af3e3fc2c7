/*
 * Maps a point, relative to a child window's top-left corner, to the resize grip it falls on, for
 * use as an MdiChildDragHandler. Each edge is a band reaching 3 units inside and outside that
 * side. A point on an edge within 45 units of a corner along that edge counts as that corner.
 * Anything off the bands gives None.
 */
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class MdiChildDrag
    {
        public static MdiChildDragHandler ResizeBorder { get { return MdiChildDragHandlerResizeBorder; } }
        private static MdiChildDragMode MdiChildDragHandlerResizeBorder(Point point, Size bounds)
        {
            const double outerBorderWidth = 3;
            const double distanceToCorner = 45;

            MdiChildDragMode gripType = MdiChildDragMode.None;

            // Left and right edges are tested first, so a point lying in both a side band and a
            // top or bottom band is resolved here.
            if ((point.Y >= -outerBorderWidth) && (point.Y <= bounds.Height + outerBorderWidth))
            {
                if ((point.X >= -outerBorderWidth) && (point.X <= outerBorderWidth))
                {
                    // Compares the distance to the top with the distance to the bottom to pick the
                    // nearer corner. With height 100, Y 30 is nearer the top and within 45, giving
                    // ResizeLeftTop. At Y 50 the point is not nearer the top, and 100 - 50 = 50
                    // exceeds 45, giving ResizeLeft.
                    if (point.Y < bounds.Height - point.Y)
                    {
                        if (point.Y <= distanceToCorner)
                            return MdiChildDragMode.ResizeLeftTop;
                    }
                    else
                    {
                        if ((bounds.Height - point.Y) <= distanceToCorner)
                            return MdiChildDragMode.ResizeLeftBottom;
                    }
                    return MdiChildDragMode.ResizeLeft;
                }
                else if ((point.X >= (bounds.Width - outerBorderWidth)) && (point.X <= (bounds.Width + outerBorderWidth)))
                {
                    if (point.Y < bounds.Height - point.Y)
                    {
                        if (point.Y <= distanceToCorner)
                            return MdiChildDragMode.ResizeRightTop;
                    }
                    else
                    {
                        if ((bounds.Height - point.Y) <= distanceToCorner)
                            return MdiChildDragMode.ResizeRightBottom;
                    }
                    return MdiChildDragMode.ResizeRight;
                }
            }

            if ((point.X >= -outerBorderWidth) && (point.X <= (bounds.Width + outerBorderWidth)))
            {
                if ((point.Y >= -outerBorderWidth) && (point.Y <= outerBorderWidth))
                {
                    // Same scheme along the width. With width 200 and X 100, the point is not
                    // nearer the left and the right-hand distance of 100 exceeds 45, so the result
                    // is ResizeTop.
                    if (point.X < bounds.Width - point.X)
                    {
                        if (point.X <= distanceToCorner)
                            return MdiChildDragMode.ResizeLeftTop;
                    }
                    else
                    {
                        if ((bounds.Width - point.X) <= distanceToCorner)
                            return MdiChildDragMode.ResizeRightTop;
                    }
                    return MdiChildDragMode.ResizeTop;
                }
                else if ((point.Y >= (bounds.Height - outerBorderWidth)) && (point.Y <= (bounds.Height + outerBorderWidth)))
                {
                    if (point.X < bounds.Width - point.X)
                    {
                        if (point.X <= distanceToCorner)
                            return MdiChildDragMode.ResizeLeftBottom;
                    }
                    else
                    {
                        if ((bounds.Width - point.X) <= distanceToCorner)
                            return MdiChildDragMode.ResizeRightBottom;
                    }
                    return MdiChildDragMode.ResizeBottom;
                }
            }

            // gripType is never reassigned, so reaching this line always yields None.
            return gripType;
        }
    }
}
