/*
 * Wraps a GDI+ Graphics behind IGraphics. Each drawing call turns the device-independent pen,
 * brush or font into a GDI+ object through the static converters, uses it once and disposes it, so
 * no GDI+ object is cached between calls. The internal IGdiGraphics interface exposes the wrapped
 * Graphics to code in this assembly, such as the SVG renderer, that draws natively on it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Drawing
{
    /// <summary>
    /// IGraphics over a GDI+ Graphics (screen, printer, Bitmap).
    /// </summary>
    public static class GraphicsAdapter
    {
        public static IGraphics Create(Graphics graphics)
        {
            return new GraphicsGdi(graphics);
        }

        internal static Pen CreatePen(IPen pen)
        {
            var result = new Pen(pen.Color, pen.Width);
            // Only Round maps to a round join; any other value gives a miter join.
            result.LineJoin = pen.LineJoin == DLineJoin.Round ? LineJoin.Round : LineJoin.Miter;
            result.MiterLimit = pen.MiterLimit;
            LineCap cap = pen.LineCap == DLineCap.Round ? LineCap.Round : LineCap.Square;
            // The one cap applies to both ends of every line.
            result.StartCap = cap;
            result.EndCap = cap;
            return result;
        }

        internal static Font CreateFont(DFont font)
        {
            // Size passes through unchanged; this Font constructor's default unit reads it as
            // points.
            return new Font(font.FamilyName, font.Size, font.Style);
        }

        internal static StringAlignment ToStringAlignment(DLineAlignment lineAlignment)
        {
            switch (lineAlignment)
            {
                case DLineAlignment.Center:
                    return StringAlignment.Center;
                // Bottom maps to Far, the GDI+ name for the bottom edge; anything other than
                // Center and Bottom gives Near.
                case DLineAlignment.Bottom:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }
    }

    /// <summary>
    /// Lets callers reach the native Graphics and draw on it directly, bypassing IGraphics.
    /// </summary>
    internal interface IGdiGraphics
    {
        Graphics Graphics { get; }
    }

    internal class GraphicsGdi : GraphicsBase, IGdiGraphics
    {
        private readonly Graphics m_graphics;

        public GraphicsGdi(Graphics graphics)
        {
            // The Graphics stays the caller's; this wrapper never disposes it.
            m_graphics = graphics;
        }

        public Graphics Graphics
        {
            get { return m_graphics; }
        }

        public override void Clear(Color color)
        {
            m_graphics.Clear(color);
        }

        public override void DrawLine(IPen pen, float x1, float y1, float x2, float y2)
        {
            using (Pen p = GraphicsAdapter.CreatePen(pen))
            {
                m_graphics.DrawLine(p, x1, y1, x2, y2);
            }
        }

        public override void DrawLines(IPen pen, PointF[] points)
        {
            // Fewer than two points draw nothing and never reach GDI+.
            if (points.Length < 2)
            {
                return;
            }
            using (Pen p = GraphicsAdapter.CreatePen(pen))
            {
                m_graphics.DrawLines(p, points);
            }
        }

        public override void DrawPolygon(IPen pen, PointF[] points)
        {
            using (Pen p = GraphicsAdapter.CreatePen(pen))
            {
                m_graphics.DrawPolygon(p, points);
            }
        }

        public override void FillPolygon(IBrush brush, PointF[] points, FillMode fillMode)
        {
            // Only the brush colour is read, so any IBrush draws as a solid fill.
            using (Brush b = new SolidBrush(brush.Color))
            {
                m_graphics.FillPolygon(b, points, fillMode);
            }
        }

        public override void DrawRectangle(IPen pen, RectangleF rect)
        {
            using (Pen p = GraphicsAdapter.CreatePen(pen))
            {
                m_graphics.DrawRectangle(p, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        public override void FillRectangle(IBrush brush, RectangleF rect)
        {
            using (Brush b = new SolidBrush(brush.Color))
            {
                m_graphics.FillRectangle(b, rect);
            }
        }

        public override void DrawEllipse(IPen pen, float x, float y, float width, float height)
        {
            using (Pen p = GraphicsAdapter.CreatePen(pen))
            {
                m_graphics.DrawEllipse(p, x, y, width, height);
            }
        }

        public override void FillEllipse(IBrush brush, float x, float y, float width, float height)
        {
            using (Brush b = new SolidBrush(brush.Color))
            {
                m_graphics.FillEllipse(b, x, y, width, height);
            }
        }

        public override void DrawString(string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment)
        {
            using (Font f = GraphicsAdapter.CreateFont(font))
            using (Brush b = new SolidBrush(brush.Color))
            using (var format = new StringFormat())
            {
                // Alignment is horizontal and passes through; line alignment is vertical and is
                // converted. Drawn at a point rather than into a rectangle, the text is not
                // wrapped.
                format.Alignment = alignment;
                format.LineAlignment = GraphicsAdapter.ToStringAlignment(lineAlignment);
                m_graphics.DrawString(text, f, b, new PointF(x, y), format);
            }
        }

        public override void DrawImage(Image image, RectangleF rect)
        {
            m_graphics.DrawImage(image, rect);
        }

        public override void IntersectClip(RectangleF rect)
        {
            m_graphics.IntersectClip(rect);
        }

        public override void ScaleTransform(float sx, float sy, MatrixOrder order)
        {
            m_graphics.ScaleTransform(sx, sy, order);
        }

        public override void TranslateTransform(float dx, float dy, MatrixOrder order)
        {
            m_graphics.TranslateTransform(dx, dy, order);
        }

        public override IDisposable GetStateService()
        {
            // Save captures transform and clip at this moment; disposing the returned object
            // restores exactly that state, so a caller can scope changes with a using block.
            GraphicsState state = m_graphics.Save();
            return new StateService(() => m_graphics.Restore(state));
        }
    }
}
