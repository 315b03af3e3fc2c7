namespace Calvitro.Collections
{
    /// <summary>
    /// An item together with its position in a list.
    /// </summary>
    public class ItemIndex<T>
    {
        public ItemIndex(T item, int index)
        {
            Item = item;
            Index = index;
        }

        public T Item { get; }

        public int Index { get; }
    }
}
