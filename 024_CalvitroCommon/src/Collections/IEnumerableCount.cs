using System.Collections.Generic;

namespace Calvitro.Collections
{
    /// <summary>
    /// A sequence that knows its size, its items by position and the position of an item.
    /// </summary>
    public interface IEnumerableCount<T> : IEnumerable<T>
    {
        int Count { get; }

        T this[int index] { get; }

        int IndexOf(T item);
    }

    public class ListEnumerableCount<T> : List<T>, IEnumerableCount<T>
    {
        public ListEnumerableCount()
        {
        }

        public ListEnumerableCount(int capacity)
            : base(capacity)
        {
        }
    }
}
