namespace Calvitro.Drawing
{
    public enum DLineJoin
    {
        Miter,
        Round
    }

    public enum DLineCap
    {
        Square,
        Round
    }

    /// <summary>
    /// Vertical placement of a text relative to its y coordinate.
    /// </summary>
    public enum DLineAlignment
    {
        Near,
        Center,
        Bottom
    }
}
