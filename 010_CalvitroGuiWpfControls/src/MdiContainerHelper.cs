/*
 * Tiles the children of an MdiContainer into rows, choosing the row count whose evenly split cells
 * best match each child's requested width-to-height ratio. Children are sorted by ratio and cut
 * into equal consecutive slices, one per row. Row heights come from each row's first child, and
 * column widths from each child's share of its row's summed ratio. All positions are written as
 * fractions from 0 to 1 through MdiContainer's attached properties, with each child set to Normal
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class MdiContainerHelper
    {
        /// <summary>
        /// Pairs a child with its target width-to-height ratio, already clamped to at least 0.1.
        /// </summary>
        private class ChildInfo
        {
            public readonly UIElement Child;
            public readonly double DestAspectRatio;

            public ChildInfo(UIElement child, double destAspectRatio)
            {
                Child = child;
                DestAspectRatio = destAspectRatio;
            }
        }

        public static void ArrangeChilds(this MdiContainer container, Func<UIElement, double> getElementAspectRatioCallback = null)
        {
            if (container == null || container.Children.Count == 0)
                return;
            // A lone child is maximized rather than tiled.
            if (container.Children.Count == 1)
            {
                MdiContainer.SetState(container.Children[0], WindowState.Maximized);
                return;
            }

            var children = new List<ChildInfo>(container.Children.Count);
            // A missing callback gives ratio 1; the 0.1 floor keeps the later divisions by the
            // ratio finite.
            foreach (UIElement child in container.Children)
                children.Add(new ChildInfo(child, Math.Max(0.1, getElementAspectRatioCallback?.Invoke(child) ?? 1)));

            // Ascending order puts children of similar shape in the same row, since rows take
            // consecutive slices.
            children.Sort((x, y) => Math.Sign(x.DestAspectRatio - y.DestAspectRatio));

            // Find optimal amount of rows and columns
            double minDist = double.MaxValue;
            var rowCount = 0;
            var destAspectRatio = 1.0;
            if (container.ActualWidth > 0 && container.ActualHeight > 0)
                destAspectRatio = container.ActualWidth / container.ActualHeight;
            for (var curRowCount = 1; curRowCount <= children.Count; curRowCount++)
            {
                var results = 0.0;
                // The child count divided by the row count, rounded up; e.g. 5 children in 2 rows
                // gives 3 per row, so rows of 3 and 2.
                var perRow = (children.Count / curRowCount) + (children.Count % curRowCount > 0 ? 1 : 0);
                for (var curRow = 0; curRow < curRowCount; curRow++)
                {
                    var rowItemCount = Math.Min((curRow + 1) * perRow, children.Count) - (curRow * perRow);
                    // Rounding up can leave trailing rows empty (4 children in 3 rows gives 2, 2,
                    // 0); a fixed 2000 penalty discourages such counts.
                    if (rowItemCount <= 0)
                    {
                        results += 2000;
                        continue;
                    }
                    for (var itemInRow = 0; itemInRow < rowItemCount; itemInRow++)
                    {
                        var index = (curRow * perRow) + itemInRow;
                        // Row count over items in the row, times the container ratio, is the shape
                        // of an evenly split cell; e.g. a 2:1 container with 4 square children
                        // scores 4×|0.5−1|=2 for one row and 4×|2−1|=4 for two, so one row wins.
                        results += Math.Abs(((double)curRowCount / (double)rowItemCount * destAspectRatio) - children[index].DestAspectRatio);
                    }
                }
                // Strict comparison keeps the smallest row count on ties.
                if (results < minDist)
                {
                    minDist = results;
                    rowCount = curRowCount;
                }
            }

            double sum = 0;
            int childrenPerRow = children.Count / rowCount + (children.Count % rowCount > 0 ? 1 : 0);
            // Row heights are proportional to 1/ratio of each row's first and narrowest child;
            // dividing by this sum makes the heights add up to 1.
            for (int i = 0; i < rowCount; i++)
            {
                // pseudocode: rows[i] = children[i*childrenPerRow]
                sum += 1d / children[i * childrenPerRow].DestAspectRatio;
            }

            // Dispatcher processing stays suspended while the attached properties are set, so
            // queued work does not run between the individual updates.
            using (container.Dispatcher.DisableProcessing())
            {
                double topOffset = 0;
                for (int row = 0; row < rowCount; row++)
                {
                    double rowHeight = 1d / children[row * childrenPerRow].DestAspectRatio / sum;
                    var rowItemCount = Math.Min((row + 1) * childrenPerRow, children.Count) - (row * childrenPerRow);
                    double rowRatio = 0;
                    for (var itemInRow = 0; itemInRow < rowItemCount; itemInRow++)
                    {
                        var index = (row * childrenPerRow) + itemInRow;
                        rowRatio += children[index].DestAspectRatio;
                    }

                    double leftOffset = 0;
                    for (var itemInRow = 0; itemInRow < rowItemCount; itemInRow++)
                    {
                        var index = (row * childrenPerRow) + itemInRow;
                        var child = children[index];
                        // Widths are proportional to each child's ratio within its row and add up
                        // to 1; Right and Bottom receive edge positions, not sizes.
                        double colWidth = child.DestAspectRatio / rowRatio;
                        MdiContainer.SetState(child.Child, WindowState.Normal);
                        MdiContainer.SetLeft(child.Child, leftOffset);
                        MdiContainer.SetTop(child.Child, topOffset);
                        MdiContainer.SetRight(child.Child, leftOffset + colWidth);
                        MdiContainer.SetBottom(child.Child, topOffset + rowHeight);
                        leftOffset += colWidth;
                    }
                    topOffset += rowHeight;
                }
            }
        }
    }
}
