namespace Calvitro
{
    /// <summary>
    /// An object that reports that it changed, without naming what.
    /// </summary>
    public interface IChange
    {
        event ChangedEventHandler Changed;
    }
}
