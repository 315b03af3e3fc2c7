/*
 * Adapts a PDFsharp XGraphics to IGraphics. The static constructor sets up font lookup once,
 * before the first adapter is created; the nested adapter then converts each pen, brush, point
 * list, rectangle and matrix order into PDFsharp types per call and draws through the wrapped
 * XGraphics. Images travel as PNG streams, and saved states restore through the shared
 * StateService.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using global::PdfSharp.Drawing;
using global::PdfSharp.Fonts;

namespace Calvitro.Drawing.PdfSharp
{
    /// <summary>
    /// IGraphics over a PDFsharp XGraphics; coordinates and font sizes are in points.
    /// </summary>
    public static class GraphicsPdfSharp
    {
        static GraphicsPdfSharp()
        {
            // The core build of PDFsharp finds no font by itself outside Windows; the system font
            // folders serve as the fallback.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            // A resolver installed before this class is first used is kept; only a missing one is
            // replaced.
            if (GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.FallbackFontResolver = new SystemFontResolver();
            }
        }

        public static IGraphics Create(XGraphics graphics)
        {
            return new GraphicsPdf(graphics);
        }

        private class GraphicsPdf : GraphicsBase
        {
            private readonly XGraphics m_graphics;

            /// <summary>
            /// The XGraphics remains the caller's; this adapter never disposes it.
            /// </summary>
            public GraphicsPdf(XGraphics graphics)
            {
                m_graphics = graphics;
            }

            private static XPen CreatePen(IPen pen)
            {
                // ToArgb keeps alpha, so translucent colours stay translucent in the PDF.
                var result = new XPen(XColor.FromArgb(pen.Color.ToArgb()), pen.Width);
                result.LineJoin = pen.LineJoin == DLineJoin.Round ? XLineJoin.Round : XLineJoin.Miter;
                result.MiterLimit = pen.MiterLimit;
                // Only Round maps to a round cap; everything else becomes square.
                result.LineCap = pen.LineCap == DLineCap.Round ? XLineCap.Round : XLineCap.Square;
                return result;
            }

            private static XBrush CreateBrush(IBrush brush)
            {
                return new XSolidBrush(XColor.FromArgb(brush.Color.ToArgb()));
            }

            private static XPoint[] ToXPoints(PointF[] points)
            {
                var result = new XPoint[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    // Float coordinates widen to the doubles PDFsharp works in.
                    result[i] = new XPoint(points[i].X, points[i].Y);
                }
                return result;
            }

            private static XRect ToXRect(RectangleF rect)
            {
                return new XRect(rect.X, rect.Y, rect.Width, rect.Height);
            }

            private static XMatrixOrder ToXMatrixOrder(MatrixOrder order)
            {
                // MatrixOrder has only Prepend and Append, so this mapping covers both.
                return order == MatrixOrder.Append ? XMatrixOrder.Append : XMatrixOrder.Prepend;
            }

            public override void Clear(Color color)
            {
                // Clearing paints a page-sized rectangle of the colour from (0, 0), covering
                // whatever was drawn before.
                XSize size = m_graphics.PageSize;
                m_graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(color.ToArgb())), 0, 0, size.Width, size.Height);
            }

            public override void DrawLine(IPen pen, float x1, float y1, float x2, float y2)
            {
                m_graphics.DrawLine(CreatePen(pen), x1, y1, x2, y2);
            }

            public override void DrawLines(IPen pen, PointF[] points)
            {
                // Fewer than two points draw nothing.
                if (points.Length < 2)
                {
                    return;
                }
                m_graphics.DrawLines(CreatePen(pen), ToXPoints(points));
            }

            public override void DrawPolygon(IPen pen, PointF[] points)
            {
                m_graphics.DrawPolygon(CreatePen(pen), ToXPoints(points));
            }

            public override void FillPolygon(IBrush brush, PointF[] points, FillMode fillMode)
            {
                // Drawing a polygon with a brush only fills it; Winding stays Winding and any
                // other mode becomes Alternate.
                m_graphics.DrawPolygon(CreateBrush(brush), ToXPoints(points), fillMode == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate);
            }

            public override void DrawRectangle(IPen pen, RectangleF rect)
            {
                m_graphics.DrawRectangle(CreatePen(pen), ToXRect(rect));
            }

            public override void FillRectangle(IBrush brush, RectangleF rect)
            {
                // The brush overload fills without an outline; FillEllipse works the same way.
                m_graphics.DrawRectangle(CreateBrush(brush), ToXRect(rect));
            }

            public override void DrawEllipse(IPen pen, float x, float y, float width, float height)
            {
                m_graphics.DrawEllipse(CreatePen(pen), x, y, width, height);
            }

            public override void FillEllipse(IBrush brush, float x, float y, float width, float height)
            {
                m_graphics.DrawEllipse(CreateBrush(brush), x, y, width, height);
            }

            public override void DrawString(string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment)
            {
                // Null or empty text returns before any font is created.
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                var style = XFontStyleEx.Regular;
                // Only Bold and Italic carry over; Underline and Strikeout are dropped.
                if ((font.Style & FontStyle.Bold) != 0)
                {
                    style |= XFontStyleEx.Bold;
                }
                if ((font.Style & FontStyle.Italic) != 0)
                {
                    style |= XFontStyleEx.Italic;
                }
                var format = new XStringFormat();
                // Horizontal alignment maps by name; Bottom line alignment becomes Far, and
                // anything other than Center and Bottom becomes Near.
                format.Alignment = alignment == StringAlignment.Center ? XStringAlignment.Center : alignment == StringAlignment.Far ? XStringAlignment.Far : XStringAlignment.Near;
                format.LineAlignment = lineAlignment == DLineAlignment.Center ? XLineAlignment.Center : lineAlignment == DLineAlignment.Bottom ? XLineAlignment.Far : XLineAlignment.Near;
                // A new XFont is built per call, with its size in the same point units as the
                // coordinates.
                m_graphics.DrawString(text, new XFont(font.FamilyName, font.Size, style), CreateBrush(brush), new XPoint(x, y), format);
            }

            public override void DrawImage(Image image, RectangleF rect)
            {
                // XImage reads the stream when the document is written, so it stays open.
                var stream = new MemoryStream();
                // PNG keeps transparency, so alpha in the image survives the round trip.
                image.Save(stream, ImageFormat.Png);
                // Rewinds the stream, which Save left at its end, so XImage reads from the start.
                stream.Position = 0;
                m_graphics.DrawImage(XImage.FromStream(stream), ToXRect(rect));
            }

            public override void IntersectClip(RectangleF rect)
            {
                m_graphics.IntersectClip(ToXRect(rect));
            }

            public override void ScaleTransform(float sx, float sy, MatrixOrder order)
            {
                m_graphics.ScaleTransform(sx, sy, ToXMatrixOrder(order));
            }

            public override void TranslateTransform(float dx, float dy, MatrixOrder order)
            {
                m_graphics.TranslateTransform(dx, dy, ToXMatrixOrder(order));
            }

            public override IDisposable GetStateService()
            {
                // The saved state holds transform and clip; disposing the returned object restores
                // it.
                XGraphicsState state = m_graphics.Save();
                return new StateService(() => m_graphics.Restore(state));
            }
        }
    }
}
