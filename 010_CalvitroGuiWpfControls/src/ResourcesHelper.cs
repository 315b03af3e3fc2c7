/*
 * Turns SVG data, GDI icons and bitmaps into WPF drawing and image types, and positions or layers
 * drawings. SVG bytes, streams and files all end in SvgDrawingReader.Load; the byte and file
 * overloads open a stream, delegate to the Stream overload and dispose the stream afterwards.
 * ToFrameworkElement hosts a drawing in a DrawingPanel of a given content size, and
 * SvgToFrameworkElement chains the two. ToBounds fits a drawing into a padded rectangle, while the
 * Combine overloads optionally transform two drawings and stack them in one DrawingGroup, all
 * reaching the three-argument overload.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingImage = System.Windows.Media.DrawingImage;
using ImageSource = System.Windows.Media.ImageSource;
using Icon = System.Drawing.Icon;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ResourcesHelper
    {
        public static FrameworkElement SvgToFrameworkElement(byte[] svgData,
            double widht = 17, double height = 17, Thickness? padding = null)
        {
            return CreateSvg(svgData)
                .ToFrameworkElement(widht, height, padding);
        }

        public static FrameworkElement ToFrameworkElement(this Drawing drawing,
            double widht = 17, double height = 17, Thickness? padding = null)
        {
            var panel = new DrawingPanel
            {
                Drawing = drawing, ContentWidth = widht, ContentHeight = height
            };

            // Without a padding argument the panel keeps the Padding it already has.
            if (padding.HasValue) panel.Padding = padding.Value;

            return panel;
        }

        public static Drawing ToBounds(this Drawing drawing,
            Rect bounds, Thickness padding)
        {
            // Yields null instead of a drawing for a null drawing, an empty target area, or a
            // scale that is not positive because the padding eats the whole bounds.
            if (drawing == null) return null;

            if (bounds.Width <= 0 || bounds.Height <= 0) return null;

            var drawingBounds = drawing.Bounds;

            // Uniform scale, limited by the tighter axis. Example: bounds 0,0,100,50 with padding
            // 5 all round and drawing bounds 0,0,20,10 give min(90/20, 40/10) = 4. The drawing's
            // centre (10,5) moves to the origin, is scaled by 4, then moves to (50,25).
            var scale = Math.Min(
                (bounds.Width - padding.Left - padding.Right) / drawingBounds.Width,
                (bounds.Height - padding.Top - padding.Bottom) / drawingBounds.Height);

            if (scale <= 0) return null;

            var transform = new TransformGroup();
            // Moves the drawing's centre to the origin so the scale below grows it around its
            // centre.
            transform.Children.Add(new TranslateTransform(
                -drawingBounds.Left - drawingBounds.Width * 0.5,
                -drawingBounds.Top - drawingBounds.Height * 0.5));
            transform.Children.Add(new ScaleTransform(scale, scale));
            // Places the scaled centre at the centre of the area left inside bounds after the
            // padding is taken off.
            transform.Children.Add(new TranslateTransform(
                bounds.X + (bounds.Width + padding.Left - padding.Right) * 0.5,
                bounds.Top + (bounds.Height + padding.Top - padding.Bottom) * 0.5));

            return new DrawingGroup
            {
                Transform = transform,
                Children = { drawing }
            };
        }

        public static Drawing CreateSvg(byte[] resource)
        {
            using (var stream = new MemoryStream(resource))
            {
                return CreateSvg(stream);
            }
        }

        public static Drawing CreateSvg(Stream stream)
        {
            // Reads the whole stream and turns the parsed document into a WPF Drawing.
            return SvgDrawingReader.Load(stream);
        }

        public static Drawing CreateSvg(string filename)
        {
            using (var stream = System.IO.File.OpenRead(filename))
            {
                return CreateSvg(stream);
            }
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public static ImageSource ToImageSource(this Bitmap image)
        {
            // GetHbitmap creates a GDI bitmap that the caller has to free.
            // CreateBitmapSourceFromHBitmap copies its pixels, so the handle is released in
            // finally, even when the conversion throws.
            var hBitmap = image.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(this Drawing drawing)
        {
            return new DrawingImage(drawing);
        }

        /// <summary>
        /// A null factory, or a factory or transformer returning null, leaves both transforms null
        /// and gives a plain two-child group.
        /// </summary>
        public static Drawing Combine(this Drawing drawing1, Drawing drawing2,
            ICombineDrawingTransformerFactory createTransformer)
        {
            ICombineDrawingTransformations transformations = null;

            if (createTransformer != null)
            {
                var transformer = createTransformer.CreateTransformer(drawing1, drawing2);
                transformations = transformer?.CreateTransforms();
            }

            return Combine(drawing1, drawing2,
                transformations?.Transform1, transformations?.Transform2);
        }

        public static Drawing Combine(this Drawing drawing1, Drawing drawing2,
            Transform transform2 = null)
        {
            return Combine(drawing1, drawing2, null, transform2);
        }

        public static Drawing Combine(this Drawing drawing1, Drawing drawing2,
            Transform transform1, Transform transform2 = null)
        {
            // When one drawing is null the other is returned as it is, without its transform.
            if (drawing1 == null) return drawing2;

            if (drawing2 == null) return drawing1;

            if (transform2 != null) drawing2 = TransformDrawing(drawing2, transform2);

            if (transform1 != null) drawing1 = TransformDrawing(drawing1, transform1);

            // drawing2 is the later child, so it renders on top of drawing1.
            return new DrawingGroup
            {
                Children = { drawing1, drawing2 }
            };
        }

        private static Drawing TransformDrawing(
            Drawing drawing, Transform transform)
        {
            // A DrawingGroup is cloned so the caller's group keeps its own Transform; any other
            // Drawing is wrapped in a new group. For a cloned group, the previous Transform is
            // replaced, not combined.
            var clone = drawing as DrawingGroup;
            if (clone != null) clone = clone.Clone();
            else
            {
                clone = new DrawingGroup();
                clone.Children.Add(drawing);
            }

            clone.Transform = transform;
            return clone;
        }
    }
}
