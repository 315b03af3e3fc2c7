using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Drawing
{
    /// <summary>
    /// Device-independent drawing surface: GDI+ (GraphicsAdapter), PDF (GraphicsPdfSharp) and WPF
    /// (GraphicsAdapterWpf) implement it.
    /// </summary>
    public interface IGraphics
    {
        void Clear(Color color);

        void DrawLine(IPen pen, float x1, float y1, float x2, float y2);

        void DrawLines(IPen pen, PointF[] points);

        void DrawPolygon(IPen pen, PointF[] points);

        void FillPolygon(IBrush brush, PointF[] points, FillMode fillMode);

        void DrawRectangle(IPen pen, RectangleF rect);

        void DrawRectangle(IPen pen, Rectangle rect);

        void DrawRectangle(IPen pen, float x, float y, float width, float height);

        void FillRectangle(IBrush brush, RectangleF rect);

        void FillRectangle(IBrush brush, Rectangle rect);

        void DrawEllipse(IPen pen, float x, float y, float width, float height);

        void FillEllipse(IBrush brush, float x, float y, float width, float height);

        void DrawString(string text, DFont font, IBrush brush, PointF point);

        /// <summary>
        /// Draws the text anchored at (x, y): alignment places it left of, centred on or right of x,
        /// lineAlignment above, centred on or below y.
        /// </summary>
        void DrawString(string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment);

        void DrawImage(Image image, RectangleF rect);

        void IntersectClip(RectangleF rect);

        void ScaleTransform(float sx, float sy, MatrixOrder order);

        void TranslateTransform(float dx, float dy, MatrixOrder order);

        /// <summary>
        /// Saves clip and transform; disposing the result restores them.
        /// </summary>
        IDisposable GetStateService();
    }
}
