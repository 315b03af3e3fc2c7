/*
 * Device-independent stroke description that each graphics adapter converts into its own native
 * pen.
 */
using System.Drawing;

namespace Calvitro.Drawing
{
    public interface IPen
    {
        Color Color { get; }

        float Width { get; }

        DLineJoin LineJoin { get; }

        float MiterLimit { get; }

        DLineCap LineCap { get; }
    }
}
