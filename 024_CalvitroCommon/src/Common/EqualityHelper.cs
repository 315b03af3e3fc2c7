/*
 * Compares two sequences item by item and folds a sequence into one order-dependent hash code, so
 * that Equals and GetHashCode can rest on the same ordered items.
 */
using System.Collections;

namespace Calvitro
{
    public static class EqualityHelper
    {
        /// <summary>
        /// True when both sequences hold equal items in the same order.
        /// </summary>
        public static bool ItemsEquals(IEnumerable x, IEnumerable y)
        {
            // Same instance or both null count as equal before anything is enumerated.
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            IEnumerator ex = x.GetEnumerator();
            IEnumerator ey = y.GetEnumerator();
            while (true)
            {
                bool hasX = ex.MoveNext();
                bool hasY = ey.MoveNext();
                // Both enumerators advance in step, so [1, 2] against [1, 2, 3] fails when only
                // one side runs out.
                if (hasX != hasY)
                {
                    return false;
                }
                if (!hasX)
                {
                    return true;
                }
                // The static Equals treats two null items as equal.
                if (!Equals(ex.Current, ey.Current))
                {
                    return false;
                }
            }
        }
    }

    public static class HashHelper
    {
        public static int CombineHashcodesInOrder(IEnumerable items)
        {
            int hash = 17;
            if (items == null)
            {
                return hash;
            }
            unchecked
            {
                foreach (object item in items)
                {
                    // Null and empty both give 17; item hashes 1 and 2 give 17*31+1 = 528, then
                    // 528*31+2 = 16370, and unchecked lets larger results wrap.
                    hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
                }
            }
            return hash;
        }
    }
}
