/*
 * Brush described only by its colour; adapters build solid device brushes from it.
 */
using System.Drawing;

namespace Calvitro.Drawing
{
    public interface IBrush
    {
        Color Color { get; }
    }
}
