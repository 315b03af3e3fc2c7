/*
 * Draws a bitmap into an enhanced metafile held in memory and writes either those EMF bytes or,
 * after GDI+ converts them, WMF bytes to the given path. A screen device context serves only as
 * the metafile's reference. It is taken once and released in a finally block, so it is freed on
 * the WMF path's early return and when an exception is thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Calvitro.Gamma.Drawings
{
    /// <summary>
    /// Saves a bitmap as a metafile, which GDI+ has no encoder for.
    /// </summary>
    public static class MetafileSpeichern
    {
        /// <summary>
        /// Speichern calls this twice: first with a null buffer and size 0 to learn the byte count,
        /// then with a buffer of that size to fill it.
        /// </summary>
        [DllImport("gdiplus.dll")]
        private static extern uint GdipEmfToWmfBits(IntPtr hEmf, uint cbData16, byte[] pData16, int iMapMode, int eFlags);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Writes the bitmap into a real EMF file, or converts that EMF into a placeable WMF.
        /// </summary>
        public static void Speichern(Bitmap bmp, string pfad, bool alsWmf)
        {
            // A Graphics for the desktop window supplies the reference DC that sets the metafile's
            // device resolution; nothing is drawn on it.
            using (Graphics refG = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr hdc = refG.GetHdc();
                try
                {
                    var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                    using (var ms = new MemoryStream())
                    {
                        // The EMF bytes in ms are complete only once the Metafile is disposed,
                        // which is why the EMF branch reads ms after this using block.
                        using (var mf = new Metafile(ms, hdc, rect, MetafileFrameUnit.Pixel, EmfType.EmfOnly))
                        {
                            using (Graphics mg = Graphics.FromImage(mf)) mg.DrawImage(bmp, rect);
                            if (alsWmf)
                            {
                                // This handle is freed by DeleteEnhMetaFile in the finally block,
                                // whether the conversion succeeds or throws.
                                IntPtr hEmf = mf.GetHenhmetafile();
                                try
                                {
                                    uint groesse = GdipEmfToWmfBits(hEmf, 0, null, 8, 2);
                                    if (groesse == 0) throw new ExternalException();
                                    byte[] daten = new byte[groesse];
                                    GdipEmfToWmfBits(hEmf, groesse, daten, 8, 2);
                                    File.WriteAllBytes(pfad, daten);
                                }
                                finally
                                {
                                    DeleteEnhMetaFile(hEmf);
                                }
                                return;
                            }
                        }
                        File.WriteAllBytes(pfad, ms.ToArray());
                    }
                }
                finally
                {
                    refG.ReleaseHdc(hdc);
                }
            }
        }
    }
}
