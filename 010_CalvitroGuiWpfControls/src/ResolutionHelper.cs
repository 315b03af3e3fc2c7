using System;
using System.Runtime.InteropServices;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Reads the primary screen's DPI and converts it to a scale relative to 96.
    /// </summary>
    public static class ResolutionHelper
    {
        // Constants corresponding to the gdi32.dll constants.
        private const Int32 LOGPIXELSX = 88;
        public const Int32 LOGPIXELSY = 90;

        // These entry points are necessary to work with the Microsoft Windows
        // operating system.
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern Int32 GetDeviceCaps(IntPtr hDc, Int32 nIndex);

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);


        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDc);

        public static double GetResolutionScaleX()
        {
            double scaleX, scaleY;

            GetResolutionScale(out scaleX, out scaleY);

            return scaleX;
        }


        /// <summary>
        /// Gets the scaling factor of the system's resolution.
        /// For a 96-DPI resolution, the scaling factor is 1.0.
        /// For a 120-DPI resolution, the scaling factor is 1.25.
        /// </summary>
        public static void GetResolutionScale(out double scaleX, out double scaleY)
        {
            // A zero window handle gets the device context of the whole screen; it is released
            // right after reading both values.
            IntPtr hDc = GetDC(IntPtr.Zero);
            if (hDc != IntPtr.Zero)
            {
                var dpix = GetDeviceCaps(hDc, LOGPIXELSX);
                var dpiy = GetDeviceCaps(hDc, LOGPIXELSY);

                ReleaseDC(IntPtr.Zero, hDc);

                // Example: 144 DPI gives 144 / 96 = 1.5.
                scaleX = (dpix / 96.0);
                scaleY = (dpiy / 96.0);

                return;
            }

            // Thrown when no device context is returned, so callers never get unset scale values.
            throw new ArgumentNullException("Failed to get DC.");
        }
    }
}
