/*
 * Immutable solid-colour brush; the DBrushes properties build a new instance on every get rather
 * than returning a shared one.
 */
using System.Drawing;

namespace Calvitro.Drawing
{
    public class DSolidBrush : IBrush
    {
        public DSolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    public static class DBrushes
    {
        public static DSolidBrush Red
        {
            get { return new DSolidBrush(Color.Red); }
        }

        public static DSolidBrush DarkGray
        {
            get { return new DSolidBrush(Color.DarkGray); }
        }
    }
}
