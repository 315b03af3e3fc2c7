using System.Collections.Generic;

namespace Calvitro.Collections
{
    public delegate void ListChangedEventHandler<T>(IEnumerableWithEvents<T> sender, IEnumerable<T> items, ListChange action);

    /// <summary>
    /// A sequence that reports the items added, inserted or removed after each change.
    /// </summary>
    public interface IEnumerableWithEvents<T> : IEnumerable<T>
    {
        event ListChangedEventHandler<T> AfterChanged;
    }
}
