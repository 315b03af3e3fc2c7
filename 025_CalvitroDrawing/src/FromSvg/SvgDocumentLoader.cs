/*
 * Loads SVG files or streams through the Svg library and wraps the result as ISvgDocument.
 * Rendering draws vectors directly when the target exposes GDI+, and otherwise draws once into a
 * cached bitmap that every later render reuses.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Svg;

namespace Calvitro.Drawing.FromSvg
{
    /// <summary>
    /// Reads an SVG completely on Load; the stream or file is not kept.
    /// </summary>
    public static class SvgDocumentLoader
    {
        public static ISvgDocument Load(string path)
        {
            return new SvgDokument(SvgDocument.Open<SvgDocument>(path));
        }

        public static ISvgDocument Load(Stream stream)
        {
            return new SvgDokument(SvgDocument.Open<SvgDocument>(stream));
        }

        private class SvgDokument : ISvgDocument
        {
            // Devices without GDI+ get a bitmap this many times the drawing's own size.
            private const float c_rasterFaktor = 4f;
            private const int c_maxRasterPixel = 4096;

            private readonly SvgDocument m_document;
            private Bitmap m_raster;

            public SvgDokument(SvgDocument document)
            {
                m_document = document;
            }

            public SizeF Size
            {
                // Asked of the document on every read; nothing caches it.
                get { return m_document.GetDimensions(); }
            }

            public void Render(IGraphics graphics)
            {
                SizeF size = Size;
                if (size.Width <= 0 || size.Height <= 0)
                {
                    return;
                }
                var gdi = graphics as IGdiGraphics;
                if (gdi != null)
                {
                    m_document.Draw(gdi.Graphics);
                    return;
                }
                if (m_raster == null)
                {
                    // Caps the longer side at c_maxRasterPixel: 100 x 50 keeps 4 and gives 400 x
                    // 200, while 8192 x 2048 gives 4096/8192 = 0.5 and 4096 x 1024.
                    float faktor = Math.Min(c_rasterFaktor, c_maxRasterPixel / Math.Max(size.Width, size.Height));
                    int breite = Math.Max(1, (int)Math.Ceiling(size.Width * faktor));
                    int höhe = Math.Max(1, (int)Math.Ceiling(size.Height * faktor));
                    var raster = new Bitmap(breite, höhe, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(raster))
                    {
                        // Scales per axis from the rounded-up pixel size, so the drawing fills the
                        // bitmap exactly.
                        g.ScaleTransform(breite / size.Width, höhe / size.Height);
                        m_document.Draw(g);
                    }
                    m_raster = raster;
                }
                // The raster is drawn back at the drawing's own size from (0, 0), so the device
                // shrinks the extra pixels.
                graphics.DrawImage(m_raster, new RectangleF(PointF.Empty, size));
            }
        }
    }
}
