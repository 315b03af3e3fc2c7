using System;
using System.Windows.Input;
using Calvitro.Gamma.Math2D;

namespace ZendazaControls
{
    /// <summary>
    /// Zooms the plot with the mouse wheel around the mouse position. The visible part of the plot
    /// runs from offset to offset + 1 / zoom of the whole range, in each direction.
    /// </summary>
    public static class ZoomenMitMausrad
    {
        private const double Faktor = 1.2;

        public static void Zoom(MouseWheelEventArgs e, System.Drawing.Point mausPosition, Vektor2D zoom, Vektor2D offset, System.Drawing.RectangleF rectDaten)
        {
            if (e.Delta == 0 || rectDaten.Width <= 0 || rectDaten.Height <= 0)
            {
                return;
            }
            double faktor = e.Delta > 0 ? Faktor : 1 / Faktor;

            double mausX = (Math.Min(Math.Max(mausPosition.X, rectDaten.Left), rectDaten.Right) - rectDaten.Left) / rectDaten.Width;
            double mausY = (Math.Min(Math.Max(mausPosition.Y, rectDaten.Top), rectDaten.Bottom) - rectDaten.Top) / rectDaten.Height;

            double zoomX = Math.Max(1.0, zoom.X * faktor);
            double zoomY = Math.Max(1.0, zoom.Y * faktor);

            // The point under the mouse stays where it is.
            offset.X = Begrenzen(offset.X + mausX / zoom.X - mausX / zoomX, zoomX);
            offset.Y = Begrenzen(offset.Y + mausY / zoom.Y - mausY / zoomY, zoomY);
            zoom.X = zoomX;
            zoom.Y = zoomY;
        }

        private static double Begrenzen(double offset, double zoom)
        {
            return Math.Min(Math.Max(offset, 0.0), 1.0 - 1.0 / zoom);
        }
    }
}
