using System.Drawing;

namespace Calvitro.Drawing.FromSvg
{
    public interface ISvgDocument
    {
        /// <summary>
        /// Size of the drawing in its own units, starting at (0, 0).
        /// </summary>
        SizeF Size { get; }

        void Render(IGraphics graphics);
    }
}
