/*
 * Immutable pen description that adapters turn into device pens; the shorter constructors default
 * to width 1, miter joins with limit 10 and square caps.
 */
using System.Drawing;

namespace Calvitro.Drawing
{
    public class DPen : IPen
    {
        public DPen(Color color)
            : this(color, 1f)
        {
        }

        public DPen(Color color, float width)
            : this(color, width, DLineJoin.Miter, 10f, DLineCap.Square)
        {
        }

        public DPen(Color color, float width, DLineJoin lineJoin, float miterLimit, DLineCap lineCap)
        {
            Color = color;
            Width = width;
            LineJoin = lineJoin;
            MiterLimit = miterLimit;
            LineCap = lineCap;
        }

        public Color Color { get; private set; }

        public float Width { get; private set; }

        public DLineJoin LineJoin { get; private set; }

        public float MiterLimit { get; private set; }

        public DLineCap LineCap { get; private set; }
    }

    public static class DPens
    {
        public static DPen Red
        {
            // Each get returns a new pen, so callers never share one instance.
            get { return new DPen(Color.Red); }
        }

        public static DPen Blue
        {
            get { return new DPen(Color.Blue); }
        }
    }
}
