using Calvitro.Drawing;
using System;
using System.Drawing;

namespace Calvitro.Gamma.Drawings
{
    /// <summary>
    /// Draws an image of an OTDR trace into an area of a page: a caption line (data set, trace,
    /// file name, remark) and below it the image, as large as fits without distorting it.
    /// </summary>
    public static class ImageInfoZeichner
    {
        public static void Zeichnen(ImageInfo bild, Datensatz datensatz, TraceOTDR trace, Rectangle bounds, IGraphics graphics)
        {
            float rand = Math.Min(bounds.Width, bounds.Height) / 40f;
            float schriftGröße = Math.Max(6f, Math.Min(bounds.Width, bounds.Height) / 60f);
            float zeile = schriftGröße * 2f;

            string text = datensatz.Name + " - " + trace.Name + " - " + bild.FileName;
            if (!string.IsNullOrEmpty(bild.Bemerkung))
            {
                text += " - " + bild.Bemerkung;
            }
            graphics.DrawString(text, new DFont("Arial", schriftGröße, FontStyle.Regular), new DSolidBrush(Color.Black), bounds.X + rand, bounds.Y + rand, StringAlignment.Near, DLineAlignment.Near);

            if (bild.Image == null || bild.Image.Width <= 0 || bild.Image.Height <= 0)
            {
                return;
            }

            float breite = bounds.Width - 2 * rand;
            float höhe = bounds.Height - 2 * rand - zeile;
            if (breite <= 0 || höhe <= 0)
            {
                return;
            }
            float maßstab = Math.Min(breite / bild.Image.Width, höhe / bild.Image.Height);
            float bildBreite = bild.Image.Width * maßstab;
            float bildHöhe = bild.Image.Height * maßstab;
            graphics.DrawImage(bild.Image, new RectangleF(
                bounds.X + rand + (breite - bildBreite) / 2,
                bounds.Y + rand + zeile + (höhe - bildHöhe) / 2,
                bildBreite,
                bildHöhe));
        }
    }
}
