/*
 * Base class for IGraphics adapters: a subclass implements the abstract primitives, and the
 * remaining overloads here convert their arguments and forward to those primitives, so every
 * adapter handles them alike.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Drawing
{
    /// <summary>
    /// Maps the convenience overloads of IGraphics onto the primitives an adapter implements.
    /// </summary>
    public abstract class GraphicsBase : IGraphics
    {
        public abstract void Clear(Color color);

        public abstract void DrawLine(IPen pen, float x1, float y1, float x2, float y2);

        public abstract void DrawLines(IPen pen, PointF[] points);

        public abstract void DrawPolygon(IPen pen, PointF[] points);

        public abstract void FillPolygon(IBrush brush, PointF[] points, FillMode fillMode);

        public abstract void DrawRectangle(IPen pen, RectangleF rect);

        public abstract void FillRectangle(IBrush brush, RectangleF rect);

        public abstract void DrawEllipse(IPen pen, float x, float y, float width, float height);

        public abstract void FillEllipse(IBrush brush, float x, float y, float width, float height);

        public abstract void DrawString(string text, DFont font, IBrush brush, float x, float y, StringAlignment alignment, DLineAlignment lineAlignment);

        public abstract void DrawImage(Image image, RectangleF rect);

        public abstract void IntersectClip(RectangleF rect);

        public abstract void ScaleTransform(float sx, float sy, MatrixOrder order);

        public abstract void TranslateTransform(float dx, float dy, MatrixOrder order);

        public abstract IDisposable GetStateService();

        public void DrawRectangle(IPen pen, Rectangle rect)
        {
            // Integer rectangles widen to float ones without loss and take the same path as the
            // float overload.
            DrawRectangle(pen, (RectangleF)rect);
        }

        public void DrawRectangle(IPen pen, float x, float y, float width, float height)
        {
            DrawRectangle(pen, new RectangleF(x, y, width, height));
        }

        public void FillRectangle(IBrush brush, Rectangle rect)
        {
            FillRectangle(brush, (RectangleF)rect);
        }

        public void DrawString(string text, DFont font, IBrush brush, PointF point)
        {
            // A bare point anchors the text's top-left corner.
            DrawString(text, font, brush, point.X, point.Y, StringAlignment.Near, DLineAlignment.Near);
        }

        /// <summary>
        /// Action run once on Dispose; adapters return it from GetStateService.
        /// </summary>
        protected class StateService : IDisposable
        {
            /// <summary>
            /// Null once the restore has run, which marks the service as disposed.
            /// </summary>
            private Action m_restore;

            public StateService(Action restore)
            {
                m_restore = restore;
            }

            public void Dispose()
            {
                if (m_restore != null)
                {
                    // The field is cleared only after the action returns, so a second Dispose does
                    // nothing, while a restore that throws is tried again on the next Dispose.
                    m_restore();
                    m_restore = null;
                }
            }
        }
    }
}
