/*
 * Wraps a List<T> so that each change raises AfterChanged after it is done. Handlers therefore
 * already see the new contents. Add and AddRange report Add, Insert reports Insert, and Remove,
 * RemoveAt and Clear report Remove. Setting an item by index reports a Remove of the old value
 * followed by an Insert of the new one. The constructor that takes items fills the list without
 * raising an event.
 */
using System.Collections;
using System.Collections.Generic;

namespace Calvitro.Collections
{
    /// <summary>
    /// A list that raises AfterChanged with the changed items after every add, insert, remove and clear.
    /// </summary>
    public class ListWithEvents<T> : IList<T>, IEnumerableWithEvents<T>, IEnumerableCount<T>
    {
        private readonly List<T> m_items = new List<T>();

        public event ListChangedEventHandler<T> AfterChanged;

        public ListWithEvents()
        {
        }

        public ListWithEvents(IEnumerable<T> items)
        {
            m_items.AddRange(items);
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return m_items[index]; }
            set
            {
                // The old value is read first because the Remove event after the overwrite needs
                // it. An index out of range throws before anything changes.
                T old = m_items[index];
                m_items[index] = value;
                OnAfterChanged(new T[] { old }, ListChange.Remove);
                OnAfterChanged(new T[] { value }, ListChange.Insert);
            }
        }

        public virtual void Add(T item)
        {
            m_items.Add(item);
            OnAfterChanged(new T[] { item }, ListChange.Add);
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            // The sequence is copied once, so a lazy source is enumerated only once and the event
            // carries exactly the items that were added.
            var added = new List<T>(items);
            // An empty range changes nothing and raises no event.
            if (added.Count == 0)
            {
                return;
            }
            m_items.AddRange(added);
            OnAfterChanged(added, ListChange.Add);
        }

        public virtual void Insert(int index, T item)
        {
            m_items.Insert(index, item);
            OnAfterChanged(new T[] { item }, ListChange.Insert);
        }

        public virtual bool Remove(T item)
        {
            // An item that is not found changes nothing, raises no event and returns false.
            if (!m_items.Remove(item))
            {
                return false;
            }
            OnAfterChanged(new T[] { item }, ListChange.Remove);
            return true;
        }

        public virtual void RemoveAt(int index)
        {
            // The item is read before removal so the event can carry it. An index out of range
            // throws before any event.
            T item = m_items[index];
            m_items.RemoveAt(index);
            OnAfterChanged(new T[] { item }, ListChange.Remove);
        }

        public virtual void Clear()
        {
            if (m_items.Count == 0)
            {
                return;
            }
            // The items are copied before clearing because the event must carry them. An empty
            // list returns early and raises nothing.
            var removed = m_items.ToArray();
            m_items.Clear();
            OnAfterChanged(removed, ListChange.Remove);
        }

        public bool Contains(T item)
        {
            return m_items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return m_items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_items.CopyTo(array, arrayIndex);
        }

        public T[] ToArray()
        {
            return m_items.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        protected virtual void OnAfterChanged(IEnumerable<T> items, ListChange action)
        {
            AfterChanged?.Invoke(this, items, action);
        }
    }
}
