/*
 * Keeps the window at least 230 high and wider than 812, and otherwise resizes the tree and
 * drawing panel. Only one branch runs per call.
 */
using Calvitro.Gui.Wpf.Controls;

namespace DTFparameterÄndern_Plugin
{
    public static class AutoSize
    {
        public static void Size(DTFWindow window)
        {

            if (window.Height < 230)
            {
                window.Height = 230;
            }
            else if (window.Width > 812)
            {
                window.treeView.Height = window.Height - 65 - 25;
                window.treeView.Width = 200 + (window.Width - 860);

                window.zeichenPanel.Height = window.Height - 230;
                // This gives 615 for any width. For example, a width of 1000 gives 1000 - 245 -
                // 140 = 615, while the tree above gets 200 + 140 = 340.
                window.zeichenPanel.Width = window.Width - 245 - (window.Width - 860);
            }
            else
            {
                if (window.Width <= 812)
                {
                    window.Width = 813;
                }
            }
        }
    }
}
