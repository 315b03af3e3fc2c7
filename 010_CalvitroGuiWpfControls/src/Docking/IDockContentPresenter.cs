/*
 * Exposes a docked element with its dock position, owning panel and rendered size, and maps its
 * local points to screen coordinates.
 */
using System;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    internal interface IDockContentPresenter : IDisposable
    {
        DockPosition DockPosition { get; }

        UIElement Element { get; }

        DockContentPanel Panel { get; }

        Size RenderSize { get; }

        Point PointToScreen(Point point);
    }
}
