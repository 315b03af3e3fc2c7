/*
 * Lists where docked content sits: the central content area or one of four edges.
 */
namespace Calvitro.Gui.Wpf.Controls.Docking
{
    public enum DockPosition
    {
        Content,
        Left,
        Top,
        Right,
        Bottom,
    }
}
