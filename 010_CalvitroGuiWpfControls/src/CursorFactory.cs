#region Using directives

using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    public static class CursorFactory
    {
        #region Public methods

        /// <summary>
        /// Renders the drawing to a bitmap at the given dpi and wraps it as a cursor. Size and
        /// hotspot are in 96-dpi units: 16x16 with hotspot (8,8) at dpi 144 gives a 24x24 bitmap
        /// and hotspot (12,12). Fractions are truncated.
        /// </summary>
        public static Cursor CreateCursor(Drawing drawing, double dpi, Size size, Point hotspot)
        {
            var drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawDrawing(drawing);
                drawingContext.Close();
            }

            var renderTargetBitmap =
                new RenderTargetBitmap(
                    (int)(size.Width * dpi / 96),
                    (int)(size.Height * dpi / 96),
                    dpi,
                    dpi,
                    PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);

            return CreateCursor(renderTargetBitmap, (int)(hotspot.X * dpi / 96), (int)(hotspot.Y * dpi / 96));
        }

        #endregion

        #region Private methods

        private static Cursor CreateCursor(BitmapSource bitmapSource, int hotspotX, int hotspotY)
        {
            // Workaround with creating .cur file because of bug in Cursor(Stream) constructor
            // (it always uses 32x32 size, if the custom cursor only 16x16 -> the result is very small cursor).
            using (var pngBmp = new MemoryStream())
            {
                var bmpEncoder = new PngBitmapEncoder();
                bmpEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                bmpEncoder.Save(pngBmp);

                // Int because the directory entry stores the data size in 4 bytes.
                int pngLength = (int)pngBmp.Length;

                using (var cursorStream = new MemoryStream())
                {
                    // The 6-byte file header: reserved, type, image count.
                    cursorStream.Write(System.BitConverter.GetBytes((short)0), 0, 2); // 00 00     : Must always be 0.
                    cursorStream.Write(System.BitConverter.GetBytes((short)2), 0, 2); // 00 02     : Must be 2 for cursors.
                    cursorStream.Write(System.BitConverter.GetBytes((short)1), 0, 2); // 01 00     : Specifies image count, only 1.

                    // A 256-pixel side casts to 0, which the format reads as 256.
                    cursorStream.WriteByte((byte)(bitmapSource.PixelWidth));          // 00        : Specifies image width in pixels.
                    cursorStream.WriteByte((byte)(bitmapSource.PixelHeight));         // 00        : When references a 256 pixel dimension.
                    cursorStream.WriteByte(0x00);                                     // 00        : Should be 0 if the image does not use a color palette.
                    cursorStream.WriteByte(0x00);                                     // 00        : Should be 0.
                    cursorStream.Write(System.BitConverter.GetBytes((short)hotspotX), 0, 2);  // 00 00 or 01 00 : When ICOTYPE=1 -> Should be 0.
                                                                                              //                            When ICOTYPE=2 -> Specifies the horizontal coordinates of the hotspot in number of pixels from the left.
                    cursorStream.Write(System.BitConverter.GetBytes((short)hotspotY), 0, 2);  // 00 00 or 01 00 : When ICOTYPE=1 -> Should be 0.
                                                                                              //                            When ICOTYPE=2 -> Specifies the vertical coordinates of the hotspot in number of pixels from the top.
                    cursorStream.Write(System.BitConverter.GetBytes(pngLength), 0, 4);        // 68 08 00 00: Specifies the size of the image's data in bytes.
                    // 22 is the 6-byte header plus one 16-byte directory entry, so the PNG data
                    // follows directly.
                    cursorStream.Write(System.BitConverter.GetBytes(22), 0, 4);               // 16 00 00 00: Specifies the offset of data from the beginning of the ICO/CUR file.

                    cursorStream.Write(pngBmp.ToArray(), 0, pngLength);
                    // Rewound so the cursor is read starting at the header.
                    cursorStream.Seek(0, SeekOrigin.Begin);
                    return new Cursor(cursorStream);
                }
            }
        }

        #endregion
    }
}
