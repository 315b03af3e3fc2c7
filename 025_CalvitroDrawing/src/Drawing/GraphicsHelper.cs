/*
 * Static forwarders that take the IGraphics as first argument and call the matching member on it;
 * they keep no state and add no checks, so a null graphics fails at the forwarding call.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Calvitro.Drawing;

namespace Calvitro
{
    /// <summary>
    /// Static forms of the IGraphics calls, with the graphics as first argument.
    /// </summary>
    public static class GraphicsHelper
    {
        public static void DrawLine(IGraphics graphics, IPen pen, float x1, float y1, float x2, float y2)
        {
            graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        public static void DrawPolygon(IGraphics graphics, IPen pen, PointF[] points)
        {
            graphics.DrawPolygon(pen, points);
        }

        public static void FillPolygon(IGraphics graphics, IBrush brush, PointF[] points, FillMode fillMode)
        {
            graphics.FillPolygon(brush, points, fillMode);
        }

        public static void DrawRectangle(IGraphics graphics, IPen pen, Rectangle rect)
        {
            // The integer rectangle goes to the IGraphics integer overload unchanged.
            graphics.DrawRectangle(pen, rect);
        }

        public static void DrawRectangle(IGraphics graphics, IPen pen, RectangleF rect)
        {
            graphics.DrawRectangle(pen, rect);
        }

        public static void FillRectangle(IGraphics graphics, IBrush brush, Rectangle rect)
        {
            graphics.FillRectangle(brush, rect);
        }

        public static void FillRectangle(IGraphics graphics, IBrush brush, RectangleF rect)
        {
            graphics.FillRectangle(brush, rect);
        }

        public static void FillRectangle(IGraphics graphics, IBrush brush, float x, float y, float width, float height)
        {
            // The four-float form builds a RectangleF, since IGraphics has no FillRectangle taking
            // four floats.
            graphics.FillRectangle(brush, new RectangleF(x, y, width, height));
        }

        public static void DrawEllipse(IGraphics graphics, IPen pen, float x, float y, float width, float height)
        {
            graphics.DrawEllipse(pen, x, y, width, height);
        }

        public static void FillEllipse(IGraphics graphics, IBrush brush, float x, float y, float width, float height)
        {
            graphics.FillEllipse(brush, x, y, width, height);
        }

        public static void DrawString(IGraphics graphics, string text, DFont font, IBrush brush, float x, float y)
        {
            // Without alignments the text is anchored at its top-left corner.
            graphics.DrawString(text, font, brush, x, y, StringAlignment.Near, DLineAlignment.Near);
        }

        public static void DrawString(IGraphics graphics, string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment)
        {
            graphics.DrawString(text, font, brush, x, y, alignment, lineAlignment);
        }

        public static void DrawImage(IGraphics graphics, Image image, RectangleF rect)
        {
            graphics.DrawImage(image, rect);
        }

        public static void ScaleTransform(IGraphics graphics, float scale, MatrixOrder order)
        {
            // One factor scales both axes alike, so shapes keep their proportions; 2 doubles
            // widths and heights.
            graphics.ScaleTransform(scale, scale, order);
        }
    }
}
