namespace Calvitro.Collections
{
    /// <summary>
    /// Kind of change that a collection with events reports.
    /// </summary>
    public enum ListChange
    {
        Add,
        Insert,
        Remove
    }
}
