/*
 * Adds a search by predicate to sequences with events, which have no positions of their own.
 */
using System;
using System.Collections.Generic;

namespace Calvitro.Collections
{
    public static class EnumerableWithEventsExtensions
    {
        /// <summary>
        /// Position of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerableWithEvents<T> items, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            // -1 is also the result for an empty sequence.
            return -1;
        }
    }
}
