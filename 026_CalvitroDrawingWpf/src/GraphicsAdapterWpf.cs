/*
 * Draws the program's drawing calls onto a WPF DrawingContext, turning System.Drawing colors,
 * points, rectangles, fonts and images into their WPF forms. Each call builds its own frozen
 * brush, pen or geometry. Clips and transforms are pushed onto the context and counted, and the
 * object returned by GetStateService pops back to the count it saw, so state is undone in nesting
 * order. Converted images can be shared across instances through a static cache keyed weakly on
 * the source Image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Pen = System.Windows.Media.Pen;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace Calvitro.Drawing.Wpf
{
    /// <summary>
    /// IGraphics over a WPF DrawingContext; coordinates are device-independent pixels, font sizes
    /// points. Transforms are always applied inside the current ones (MatrixOrder.Prepend).
    /// </summary>
    public class GraphicsAdapterWpf : GraphicsBase
    {
        /// <summary>
        /// Weak keys: an entry lives only as long as its Image, and one conversion serves every
        /// adapter with CacheImages on.
        /// </summary>
        private static readonly ConditionalWeakTable<Image, BitmapSource> s_bildCache = new ConditionalWeakTable<Image, BitmapSource>();

        private readonly DrawingContext m_context;
        private readonly Rect m_bounds;
        /// <summary>
        /// Number of clips and transforms pushed and not yet popped; GetStateService compares
        /// against it.
        /// </summary>
        private int m_pushCount;

        public GraphicsAdapterWpf(DrawingContext context, Rect bounds)
        {
            m_context = context;
            m_bounds = bounds;
        }

        /// <summary>
        /// Keeps the converted bitmap of an Image for as long as the Image lives.
        /// </summary>
        public bool CacheImages { get; set; }

        private static System.Windows.Media.Color ToMediaColor(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        private static SolidColorBrush CreateBrush(Color color)
        {
            var brush = new SolidColorBrush(ToMediaColor(color));
            // Frozen objects cannot change afterwards, so WPF does not track them for changes and
            // they may be used from other threads.
            brush.Freeze();
            return brush;
        }

        private static Pen CreatePen(IPen pen)
        {
            var result = new Pen(CreateBrush(pen.Color), pen.Width);
            // Only Round is passed through for joins and caps; every other join becomes Miter and
            // every other cap Square.
            result.LineJoin = pen.LineJoin == DLineJoin.Round ? PenLineJoin.Round : PenLineJoin.Miter;
            result.MiterLimit = pen.MiterLimit;
            PenLineCap cap = pen.LineCap == DLineCap.Round ? PenLineCap.Round : PenLineCap.Square;
            result.StartLineCap = cap;
            result.EndLineCap = cap;
            result.Freeze();
            return result;
        }

        private static Geometry CreateLinien(PointF[] points, bool geschlossen, FillMode fillMode)
        {
            var geometry = new StreamGeometry();
            // Winding maps to Nonzero; any other mode maps to EvenOdd.
            geometry.FillRule = fillMode == FillMode.Winding ? FillRule.Nonzero : FillRule.EvenOdd;
            using (StreamGeometryContext ctx = geometry.Open())
            {
                // Callers ensure at least one point, as points[0] is read here. The figure is
                // filled and closed only for polygons, so DrawLines leaves the last segment open.
                ctx.BeginFigure(new System.Windows.Point(points[0].X, points[0].Y), geschlossen, geschlossen);
                var rest = new List<System.Windows.Point>();
                for (int i = 1; i < points.Length; i++)
                {
                    rest.Add(new System.Windows.Point(points[i].X, points[i].Y));
                }
                ctx.PolyLineTo(rest, true, false);
            }
            geometry.Freeze();
            return geometry;
        }

        private static Rect ToRect(RectangleF rect)
        {
            // WPF's Rect rejects negative sizes, so they are clamped to 0 instead of throwing.
            return new Rect(rect.X, rect.Y, Math.Max(0, rect.Width), Math.Max(0, rect.Height));
        }

        public override void Clear(Color color)
        {
            // Paints the adapter's bounds with the color over whatever is there; with a
            // transparent color nothing visible changes.
            m_context.DrawRectangle(CreateBrush(color), null, m_bounds);
        }

        public override void DrawLine(IPen pen, float x1, float y1, float x2, float y2)
        {
            m_context.DrawLine(CreatePen(pen), new System.Windows.Point(x1, y1), new System.Windows.Point(x2, y2));
        }

        public override void DrawLines(IPen pen, PointF[] points)
        {
            // Fewer than two points make no line; filling below needs three.
            if (points.Length < 2)
            {
                return;
            }
            m_context.DrawGeometry(null, CreatePen(pen), CreateLinien(points, false, FillMode.Alternate));
        }

        public override void DrawPolygon(IPen pen, PointF[] points)
        {
            if (points.Length < 2)
            {
                return;
            }
            m_context.DrawGeometry(null, CreatePen(pen), CreateLinien(points, true, FillMode.Alternate));
        }

        public override void FillPolygon(IBrush brush, PointF[] points, FillMode fillMode)
        {
            if (points.Length < 3)
            {
                return;
            }
            m_context.DrawGeometry(CreateBrush(brush.Color), null, CreateLinien(points, true, fillMode));
        }

        public override void DrawRectangle(IPen pen, RectangleF rect)
        {
            m_context.DrawRectangle(null, CreatePen(pen), ToRect(rect));
        }

        public override void FillRectangle(IBrush brush, RectangleF rect)
        {
            m_context.DrawRectangle(CreateBrush(brush.Color), null, ToRect(rect));
        }

        public override void DrawEllipse(IPen pen, float x, float y, float width, float height)
        {
            // WPF takes a center and radii, not a box: x 10, y 20, width 30, height 40 gives
            // center (25, 40) and radii 15 and 20.
            m_context.DrawEllipse(null, CreatePen(pen), new System.Windows.Point(x + width / 2, y + height / 2), width / 2, height / 2);
        }

        public override void FillEllipse(IBrush brush, float x, float y, float width, float height)
        {
            m_context.DrawEllipse(CreateBrush(brush.Color), null, new System.Windows.Point(x + width / 2, y + height / 2), width / 2, height / 2);
        }

        public override void DrawString(string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var typeface = new Typeface(
                new System.Windows.Media.FontFamily(font.FamilyName),
                (font.Style & System.Drawing.FontStyle.Italic) != 0 ? FontStyles.Italic : FontStyles.Normal,
                (font.Style & System.Drawing.FontStyle.Bold) != 0 ? FontWeights.Bold : FontWeights.Normal,
                FontStretches.Normal);
            // Point sizes become device-independent pixels at 96 per inch: 12 pt gives 16 units.
            var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, font.Size * 96.0 / 72.0, CreateBrush(brush.Color), 1.0);
            double left = x;
            // x is the left edge, center or right edge of the text by alignment; a text 40 wide
            // centered at x 100 starts at 80. Trailing blanks count toward the width.
            if (alignment == StringAlignment.Center)
            {
                left -= formatted.WidthIncludingTrailingWhitespace / 2;
            }
            else if (alignment == StringAlignment.Far)
            {
                left -= formatted.WidthIncludingTrailingWhitespace;
            }
            double top = y;
            // y is likewise the top, middle or bottom of the whole text block.
            if (lineAlignment == DLineAlignment.Center)
            {
                top -= formatted.Height / 2;
            }
            else if (lineAlignment == DLineAlignment.Bottom)
            {
                top -= formatted.Height;
            }
            m_context.DrawText(formatted, new System.Windows.Point(left, top));
        }

        public override void DrawImage(Image image, RectangleF rect)
        {
            BitmapSource source;
            if (!CacheImages || !s_bildCache.TryGetValue(image, out source))
            {
                source = Umwandeln(image);
                if (CacheImages)
                {
                    s_bildCache.Add(image, source);
                }
            }
            m_context.DrawImage(source, ToRect(rect));
        }

        private static BitmapSource Umwandeln(Image image)
        {
            using (var stream = new MemoryStream())
            {
                // Conversion goes through PNG bytes, which keeps the alpha channel.
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes during EndInit, so the stream can be disposed on return.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }

        public override void IntersectClip(RectangleF rect)
        {
            // Clip and transform pushes stay on the context until the action from GetStateService
            // pops them.
            m_context.PushClip(new RectangleGeometry(ToRect(rect)));
            m_pushCount++;
        }

        public override void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            // The order argument is not read: each pushed transform applies inside the earlier
            // ones, so after TranslateTransform(10, 0) and ScaleTransform(2, 2) the point (1, 1)
            // lands at (12, 2).
            m_context.PushTransform(new System.Windows.Media.ScaleTransform(sx, sy));
            m_pushCount++;
        }

        public override void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            m_context.PushTransform(new System.Windows.Media.TranslateTransform(dx, dy));
            m_pushCount++;
        }

        public override IDisposable GetStateService()
        {
            // The action pops everything pushed after this point, including pushes made under
            // state objects opened later, so disposing in reverse order of creation restores each
            // level.
            int stand = m_pushCount;
            return new StateService(() =>
            {
                while (m_pushCount > stand)
                {
                    m_context.Pop();
                    m_pushCount--;
                }
            });
        }
    }
}
