/*
 * Resolves where a dragged item would dock on a panel, and exposes the presenter currently under
 * the drag.
 */
using System;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    internal interface IDragService : IDisposable
    {
        /// <summary>
        /// The return value tells whether the screen point gives a drop; the out values give the
        /// dock side and target presenter.
        /// </summary>
        bool TryDrop(Point screenPos, out DockPosition destinationDock, out IDockContentPresenter dockContentPresenter);

        DockContentPanel Panel { get; }

        IDockContentPresenter DragOverPanel { get; }
    }
}
