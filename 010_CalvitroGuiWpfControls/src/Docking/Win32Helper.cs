/*
 * Holds Windows message and activation constants for handling native window messages while
 * docking.
 */
namespace Calvitro.Gui.Wpf.Controls.Docking
{
    internal static class Win32Helper
    {
        public const int WM_ACTIVATE = 0x6;

        public const int WM_EXITSIZEMOVE = 0x0232;

        /// <summary>
        /// WM_ACTIVATE carries this value in the low word of wParam when a window is deactivated.
        /// </summary>
        public const int WA_INACTIVE = 0;

        public const int WM_LBUTTONUP = 0x0202;

        public const int WM_MOVING = 0x0216;

        public const int WM_SYSCOMMAND = 0x112;
    }
}
