/*
 * Draws a red mark in the upper right of an icon, using coordinates relative to 0,0 rather than
 * bounds.Location. Icons wider than 25 px get eight 45° spokes, a horizontal line to the right
 * edge and a filled circle. Smaller icons get only the circle. All sizes derive from bounds.Width.
 */
using System;
using System.Drawing;

namespace Calvitro.Gamma.Drawings
{
    static class RoterOTDRpunktZeichnen
    {
        #region Öffentliche Methoden

        public static void Zeichnen(Graphics graphics, Rectangle bounds)
        {
            int halbe = 3;
            int kreisAbstand = 4;
            int durchmesser = 2;

                int length = bounds.Width / 12;
                Pen pen = new Pen(Color.Red, 1);

            if (bounds.Width > 25)
            {

                halbe = 4;
                kreisAbstand = 5;
                length = bounds.Width / 6;
                durchmesser = bounds.Width / 8;
                // Example for width 40: centre (30, 8), spokes of length 5, a circle 6 px across,
                // and a line from x 27 to 40.
                int mittelpunktX = bounds.Width - bounds.Width / halbe;
                int mittelpunkty = bounds.Width / kreisAbstand;

                for (int angle = 0; angle < 360; angle += 45)
                {
                    double radAngle = (angle * Math.PI / 180);
                    int x = (int)(mittelpunktX + durchmesser * Math.Cos(radAngle));
                    int y = (int)(mittelpunkty + durchmesser * Math.Sin(radAngle));
                    graphics.DrawLine(pen, mittelpunktX, mittelpunkty, x, y);
                }

                graphics.DrawLine(pen, mittelpunktX - length / 2, mittelpunkty, bounds.Width, mittelpunkty);
                graphics.FillEllipse(Brushes.Red, mittelpunktX - length / 2, mittelpunkty - length / 2, length, length);
            }
            else
            {
                // Example for width 24: centre (16, 6), circle 6 px across.
                int mittelpunktX = bounds.Width - bounds.Width / halbe;
                int mittelpunkty = bounds.Width / kreisAbstand;
                length = bounds.Width / 4;
                graphics.FillEllipse(Brushes.Red, mittelpunktX - length / 2, mittelpunkty - length / 2, length, length);
            }

            pen.Dispose();
        }

        #endregion Öffentliche Methoden
    }
}
