/*
 * Keeps a WPF window on the connected monitors. It first enlarges the window to a minimum size.
 * Each monitor's working area is then converted into WPF units using that monitor's DPI. The
 * monitor with the largest overlap with the window is chosen, falling back to the first one
 * enumerated. The window is then moved and shrunk where it sticks out past that monitor, except
 * where PartIsVisible finds the overhang fully covered by the other monitors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class WindowPositionHelper
    {





        /// <summary>
        /// dpiType 0 requests the monitor's effective DPI. The values come back in dpiX and dpiY.
        /// </summary>
        [DllImport("Shcore.dll", EntryPoint = "GetDpiForMonitor", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetDpiForMonitor(
            IntPtr hmonitor,
            uint dpiType,
            ref uint dpiX,
            ref uint dpiY);


        /// <summary>
        /// Moves and resizes the window so that it is visible on the available screens.
        /// </summary>
        public static void BringOnScreens(this Window window, double minWidth = 1024, double minHeight = 768)
        {
            // The minimum size is applied first so that the overlap and clamping below work with
            // the final size.
            if (window.Width < minWidth)
            {
                window.Width = minWidth;
            }
            if (window.Height < minHeight)
            {
                window.Height = minHeight;
            }

            Rect? topLeft = null;
            var maxIntersection = 0d;
            Rect? maxIntersectingRect = null;
            var allRects = new List<Rect>();

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // WinForms Screen does not expose its monitor handle publicly, so the non-public
                // hmonitor field is read by reflection and passed to GetDpiForMonitor.
                var hmonitor = (IntPtr)screen.GetType().GetField("hmonitor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);

                uint dpiX = 0, dpiY = 0;
                GetDpiForMonitor(hmonitor, 0, ref dpiX, ref dpiY);  //miniMum: normalDPI = 96
                // Converts device pixels into WPF units, which are fixed at 96 per inch. At 144
                // DPI the factor is 96/144 ≈ 0.667, so a working area 2880 pixels wide becomes
                // 1920 units.
                var scaleFactorX = 96.0 / dpiX;
                var scaleFactorY = 96.0 / dpiY;

                var monitorPositionInPixel = new Rect(screen.WorkingArea.X * scaleFactorX,
                    screen.WorkingArea.Y * scaleFactorY,
                    screen.WorkingArea.Width * scaleFactorX,
                    screen.WorkingArea.Height * scaleFactorY);


                // The first monitor enumerated is kept as the fallback when no monitor overlaps
                // the window.
                if (!topLeft.HasValue)
                {
                    topLeft = monitorPositionInPixel;
                }

                //How much intersection is there between the window and this screen?
                var intersection = (Math.Min(monitorPositionInPixel.Right, window.Left + window.Width) - Math.Max(monitorPositionInPixel.Left, window.Left)) * (Math.Min(monitorPositionInPixel.Bottom, window.Top + window.Height) - Math.Max(monitorPositionInPixel.Top, window.Top));

                //the best intersection so far?
                if (intersection > maxIntersection)
                {
                    maxIntersection = intersection;
                    maxIntersectingRect = monitorPositionInPixel;
                }

                allRects.Add(monitorPositionInPixel);
            }

            // False only when no monitors were enumerated.
            if (maxIntersectingRect.HasValue || topLeft.HasValue)
            {
                // Suspends dispatcher processing while Left, Top, Width and Height change one
                // after another.
                using (window.Dispatcher.DisableProcessing())
                {
                    //Determine which screen to work with
                    var relevantScreenPixel = (maxIntersectingRect != null) ? maxIntersectingRect.Value : topLeft.Value;
                    // Rect compares by value, so this removes the chosen monitor and leaves
                    // allRects holding only the other monitors for the visibility checks.
                    allRects.Remove(relevantScreenPixel);


                    //Begrenzung der Position wenn ausserhalb

                    if (window.Left < relevantScreenPixel.Left && !PartIsVisible(new Rect(window.Left,window.Top,relevantScreenPixel.Left - window.Left,window.Height),allRects))
                    {
                        window.Left = relevantScreenPixel.Left;
                    }
                    else if (window.Left + window.Width > relevantScreenPixel.Right && !PartIsVisible(new Rect(relevantScreenPixel.Right, window.Top, window.Left + window.Width - relevantScreenPixel.Right, window.Height), allRects))
                    {
                        // Moves the right edge onto the monitor's right edge, but never past its
                        // left edge. With a monitor from 0 to 1920 and a window 2200 wide, Left
                        // becomes max(0, −280) = 0.
                        window.Left = Math.Max(relevantScreenPixel.Left, relevantScreenPixel.Right - window.Width);
                    }

                    if (window.Top < relevantScreenPixel.Top && !PartIsVisible(new Rect(window.Left, window.Top , window.Width ,relevantScreenPixel.Top - window.Top), allRects))
                    {
                        window.Top = relevantScreenPixel.Top;
                    }
                    else if (window.Top + window.Height > relevantScreenPixel.Bottom && !PartIsVisible(new Rect(window.Left, relevantScreenPixel.Bottom, window.Width, window.Top + window.Height - relevantScreenPixel.Bottom), allRects))
                    {
                        window.Top = Math.Max(relevantScreenPixel.Top, relevantScreenPixel.Bottom - window.Height);
                    }

                    // Runs after the move, so it only applies when the window is still wider than
                    // the space to the monitor's right edge. In the 2200-wide example at Left 0,
                    // Width is cut to 1920.
                    if (window.Left + window.Width > relevantScreenPixel.Right && !PartIsVisible(new Rect(relevantScreenPixel.Right, window.Top, window.Left + window.Width - relevantScreenPixel.Right, window.Height), allRects))
                    {
                        window.Width = relevantScreenPixel.Right - window.Left;
                    }

                    // Same trimming for height once the vertical move is done.
                    if (window.Top + window.Height > relevantScreenPixel.Bottom && !PartIsVisible(new Rect(window.Left, relevantScreenPixel.Bottom, window.Width, Math.Abs(window.Top + window.Height - relevantScreenPixel.Bottom)), allRects))
                    {
                        window.Height = relevantScreenPixel.Bottom - window.Top;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the given window strip is empty or is completely covered by the given
        /// monitor rectangles, and false otherwise.
        /// </summary>
        private static bool PartIsVisible(Rect windowRect, IEnumerable<Rect> screenRects)
        {
            // An empty strip means nothing sticks out, so it counts as visible and the caller
            // leaves the window alone.
            if (windowRect.Width <= 0 || windowRect.Height <= 0)
            {
                return true;
            }
            var partsLeft = new List<Rect>();
            partsLeft.Add(windowRect);

            foreach (var screenRect in screenRects)
            {
                // Walks backwards so RemoveAt does not shift pieces not yet visited. Pieces
                // appended during splitting lie outside the current monitor and are only tested
                // against later monitors.
                for (int i = partsLeft.Count - 1; i >= 0; i--)
                {
                    Rect part = partsLeft[i];
                    // A piece fully inside this monitor is visible and dropped. For example, the
                    // strip (−100, 0, 100, 1080) lies inside a monitor at (−1920, 0, 1920, 1080),
                    // so the result is true.
                    if (screenRect.Contains(part))
                    {
                        partsLeft.RemoveAt(i);
                    }
                    else
                    {
                        // Where a monitor edge crosses the piece, the piece is cut back to the
                        // part outside that edge. The bands above and below, or left and right, of
                        // the monitor are queued as new pieces. The left, right, top and bottom
                        // edges are handled in turn.
                        if (screenRect.X > part.X && screenRect.X < part.Right)
                        {
                            var restWindow = part;
                            part = partsLeft[i] = new Rect(restWindow.X, restWindow.Y, screenRect.X - restWindow.X, restWindow.Height);
                            if (screenRect.Y > restWindow.Y)
                            {
                                partsLeft.Add(new Rect(screenRect.X, restWindow.Y, restWindow.Right - screenRect.X, screenRect.Y - restWindow.Y));
                            }
                            if (screenRect.Bottom < restWindow.Bottom)
                            {
                                partsLeft.Add(new Rect(screenRect.X, screenRect.Bottom, restWindow.Right - screenRect.X, restWindow.Bottom - screenRect.Bottom));
                            }
                        }

                        if (screenRect.Right > part.X && screenRect.Right < part.Right)
                        {
                            var restWindow = part;
                            part = partsLeft[i] = new Rect(screenRect.Right, restWindow.Y, restWindow.Right - screenRect.Right, restWindow.Height);
                            if (screenRect.Y > restWindow.Y)
                            {
                                partsLeft.Add(new Rect(restWindow.X, restWindow.Y, screenRect.Right - restWindow.X, screenRect.Y - restWindow.Y));
                            }
                            if (screenRect.Bottom < restWindow.Bottom)
                            {
                                partsLeft.Add(new Rect(restWindow.X, screenRect.Bottom, screenRect.Right - restWindow.X, restWindow.Bottom - screenRect.Bottom));
                            }
                        }

                        if (screenRect.Y > part.Y && screenRect.Y < part.Bottom)
                        {
                            var restWindow = part;
                            part = partsLeft[i] = new Rect(restWindow.X, restWindow.Y, restWindow.Width, screenRect.Y - restWindow.Y);
                            if (screenRect.X > restWindow.X)
                            {
                                partsLeft.Add(new Rect(restWindow.X, screenRect.Y, screenRect.X - restWindow.X, restWindow.Bottom - screenRect.Y));
                            }
                            if (screenRect.Right < restWindow.Right)
                            {
                                partsLeft.Add(new Rect(screenRect.Right, screenRect.Y, restWindow.Right - screenRect.Right, restWindow.Bottom - screenRect.Y));
                            }
                        }

                        if (screenRect.Bottom > part.Y && screenRect.Bottom < part.Bottom)
                        {
                            var restWindow = part;
                            part = partsLeft[i] = new Rect(restWindow.X, screenRect.Bottom, restWindow.Width, restWindow.Bottom - screenRect.Bottom);
                            if (screenRect.X > restWindow.X)
                            {
                                partsLeft.Add(new Rect(restWindow.X, restWindow.Y, screenRect.X - restWindow.X, screenRect.Bottom - restWindow.Y));
                            }
                            if (screenRect.Right < restWindow.Right)
                            {
                                partsLeft.Add(new Rect(screenRect.Right, restWindow.Y, restWindow.Right - screenRect.Right, screenRect.Bottom - restWindow.Y));
                            }
                        }
                    }
                }
                // Every piece is covered, so the remaining monitors need not be checked.
                if (partsLeft.Count == 0)
                {
                    return true;
                }
            }
            // Also reached with no other monitors at all. In that case a non-empty strip stays in
            // the list and the result is false.
            return partsLeft.Count  == 0;
        }

    }
}
