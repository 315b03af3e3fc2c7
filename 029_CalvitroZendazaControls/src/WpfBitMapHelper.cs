/*
 * Extension and static helpers that move colours between System.Drawing and WPF, turn a GDI+
 * bitmap into a frozen WPF image by encoding it as PNG in memory, and render a WPF element into a
 * bitmap at its own desired size.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calvitro.Gamma.Drawings
{
    /// <summary>
    /// Conversions between System.Drawing colours and bitmaps and their WPF counterparts.
    /// </summary>
    public static class WpfBitMapHelper
    {
        /// <summary>
        /// All four ARGB channels are copied, so transparency carries over.
        /// </summary>
        public static SolidColorBrush ColorBrushErzeugen(this System.Drawing.Color farbe)
        {
            return new SolidColorBrush(Color.FromArgb(farbe.A, farbe.R, farbe.G, farbe.B));
        }

        /// <summary>
        /// Only a SolidColorBrush has one colour; any other brush gives Color.Empty.
        /// </summary>
        public static System.Drawing.Color SolidColorBrushInDrawingColorUmwandeln(Brush brush)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid == null)
            {
                return System.Drawing.Color.Empty;
            }
            return System.Drawing.Color.FromArgb(solid.Color.A, solid.Color.R, solid.Color.G, solid.Color.B);
        }

        public static Color SolidColorBrushInMediaColorUmwandeln(Brush brush)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid == null)
            {
                // A brush that is not a SolidColorBrush gives Transparent here, where the Drawing
                // variant gives Color.Empty.
                return Colors.Transparent;
            }
            return solid.Color;
        }

        public static BitmapSource BitMapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Encoding as PNG keeps the alpha channel; the stream is rewound so the decoder
                // reads from its start.
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                BitmapImage bild = new BitmapImage();
                bild.BeginInit();
                // OnLoad decodes while EndInit runs, which is needed because the stream is
                // disposed when the using block ends.
                bild.CacheOption = BitmapCacheOption.OnLoad;
                bild.StreamSource = stream;
                bild.EndInit();
                // The frozen image can be shared and used from other threads.
                bild.Freeze();
                return bild;
            }
        }

        /// <summary>
        /// Renders the element at its desired size, e.g. an icon element for Window.Icon.
        /// </summary>
        public static ImageSource ConvertFrameworkElementToBitmapImageIcon(FrameworkElement element)
        {
            // Measuring with unlimited space gives the element's natural size.
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size größe = element.DesiredSize;
            // The size is rounded up and kept at 1 or more because the bitmap needs positive pixel
            // sizes; for example, 15.2 x 0 becomes 16 x 1.
            int breite = System.Math.Max(1, (int)System.Math.Ceiling(größe.Width));
            int höhe = System.Math.Max(1, (int)System.Math.Ceiling(größe.Height));
            // Arrange sets the layout that the following Render call draws.
            element.Arrange(new Rect(0, 0, breite, höhe));

            // At 96 dpi, one device-independent unit maps to one pixel.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(breite, höhe, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
