/*
 * Filters test items one at a time; FilterMulti joins several filters, FilterByCallback wraps a
 * delegate, and IFactory creates instances.
 */
using System;
using System.Linq;

namespace Calvitro
{
    public interface IFilter<T>
    {
        bool Accept(T item);
    }

    public enum FilterMultiAccept
    {
        All
    }

    /// <summary>
    /// Combines several filters; with All an item passes when every filter accepts it.
    /// </summary>
    public class FilterMulti<T> : IFilter<T>
    {
        private readonly FilterMultiAccept m_accept;
        private readonly IFilter<T>[] m_filters;

        public FilterMulti(FilterMultiAccept accept, params IFilter<T>[] filters)
        {
            m_accept = accept;
            m_filters = filters;
        }

        public bool Accept(T item)
        {
            // Null filters are skipped; with none left every item passes, since All on an empty
            // sequence is true, and evaluation stops at the first rejection.
            return m_filters.Where(f => f != null).All(f => f.Accept(item));
        }
    }

    public class FilterByCallback<T> : IFilter<T>
    {
        private readonly Func<T, bool> m_callback;

        public FilterByCallback(Func<T, bool> callback)
        {
            m_callback = callback;
        }

        public bool Accept(T item)
        {
            return m_callback(item);
        }
    }

    public interface IFactory<T>
    {
        T Create();
    }
}
