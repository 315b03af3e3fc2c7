/*
 * Keeps a selection of distinct, non-null objects and raises Changed whenever a mutator actually
 * alters the contents. Every mutator goes through OnChanged, which checks a shared update counter.
 * While one or more objects from GetUpdateService are still undisposed, changes are only recorded.
 * A single Changed then fires when the last of those objects is disposed, so several edits made
 * inside a using block around GetUpdateService produce one event instead of many.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Gamma
{
    class ApplicationSelection : IApplicationSelection
    {
        /// <summary>
        /// Membership and duplicates follow the items' own Equals and GetHashCode, and enumeration
        /// order is not guaranteed to be insertion order.
        /// </summary>
        private readonly HashSet<object> m_items = new HashSet<object>();

        public void Clear()
        {
            if (m_items.Count > 0)
            {
                m_items.Clear();
                OnChanged();
            }
        }
        public void Set(object item)
        {
            // Setting the item that is already the only member does nothing and raises no event;
            // any other call replaces the contents.
            if (m_items.Count == 1 && item != null && m_items.Contains(item))
                return;

            bool changed = false;
            if (m_items.Count > 0)
            {
                m_items.Clear();
                changed = true;
            }
            if (item != null)
            {
                m_items.Add(item);
                changed = true;
            }
            if (changed)
                OnChanged();
        }
        public void SetRange(System.Collections.IEnumerable items)
        {
            // Clearing a non-empty selection already counts as a change, so replacing {a} with [a]
            // still raises Changed once.
            bool changed = false;
            if (m_items.Count > 0)
            {
                m_items.Clear();
                changed = true;
            }
            if (items != null)
            {
                foreach (object item in items)
                {
                    // Nulls and repeats in the input are skipped, so [a, a, null] adds a single
                    // item.
                    if (item != null && !m_items.Contains(item))
                    {
                        m_items.Add(item);
                        changed = true;
                    }
                }
            }
            if (changed)
                OnChanged();
        }
        public void Add(object item)
        {
            if (item != null && !m_items.Contains(item))
            {
                m_items.Add(item);
                OnChanged();
            }
        }
        public void AddRange(System.Collections.IEnumerable items)
        {
            bool changed = false;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item != null && !m_items.Contains(item))
                    {
                        m_items.Add(item);
                        changed = true;
                    }
                }
            }
            if (changed)
                OnChanged();
        }
        public bool Remove(object item)
        {
            // Returns false, with no event, for null or for an item that was not selected.
            if (item != null && m_items.Remove(item))
            {
                OnChanged();
                return true;
            }
            return false;
        }
        public void RemoveRange(System.Collections.IEnumerable items)
        {
            bool changed = false;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item != null && m_items.Remove(item))
                        changed = true;
                }
            }
            if (changed)
                OnChanged();
        }

        public event SelectionChangedEventHandler Changed;
        private void OnChanged()
        {
            // Inside an update batch the code keeps only the fact that something changed, not how
            // many changes occurred.
            if (m_updateCounter > 0)
            {
                m_changedWhileUpdate = true;
                return;
            }
            if (Changed != null)
                Changed(this);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        private class UpdateService : IDisposable
        {
            private readonly ApplicationSelection m_selection;

            public UpdateService(ApplicationSelection selection)
            {
                m_selection = selection;
                m_selection.m_updateCounter++;
            }

            public void Dispose()
            {
                m_selection.m_updateCounter--;
                // With nested services the counter goes 1, 2, 1, 0, and only the outermost Dispose
                // raises the deferred event. The flag is cleared afterwards, so the next batch
                // starts without a pending event.
                if (m_selection.m_updateCounter == 0 && m_selection.m_changedWhileUpdate)
                {
                    m_selection.OnChanged();
                    m_selection.m_changedWhileUpdate = false;
                }
            }
        }
        private int m_updateCounter;
        private bool m_changedWhileUpdate;
        public System.IDisposable GetUpdateService()
        {
            return new UpdateService(this);
        }
    }
}
