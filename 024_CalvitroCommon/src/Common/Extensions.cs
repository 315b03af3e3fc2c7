/*
 * Small standalone helpers over dictionaries, sequences, lists, property descriptors, types and
 * strings; the locking dictionary lookup wraps the plain one, and CompareByNumber gives an order
 * in which digit runs compare by value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Calvitro
{
    public static class CollectionExtensions
    {
        public static V GetOrCreateAndAdd<K, V>(this IDictionary<K, V> dict, K key, Func<V> create)
        {
            V value;
            // The create callback runs only for a missing key, and its result is stored before
            // returning, so a second call with that key returns the same value.
            if (!dict.TryGetValue(key, out value))
            {
                value = create();
                dict.Add(key, value);
            }
            return value;
        }

        public static V GetOrCreateAndAddThreadsafe<K, V>(this IDictionary<K, V> dict, K key, Func<V> create)
        {
            // Locks on the dictionary object itself, so it only serialises callers that lock the
            // same instance; create also runs inside the lock.
            lock (dict)
            {
                return GetOrCreateAndAdd(dict, key, create);
            }
        }

        public static IEnumerable<R> Convert<T, R>(this IEnumerable<T> items, Func<T, R> converter)
        {
            // Lazy: the converter runs only as the result is enumerated.
            return items.Select(converter);
        }

        public static bool TryFindFirst<T>(this IEnumerable<T> items, Func<T, bool> predicate, out T result)
        {
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    result = item;
                    return true;
                }
            }
            // On a miss, result is default(T), so only the return value tells a null or zero match
            // from no match.
            result = default(T);
            return false;
        }

        /// <summary>
        /// Adds the disposable to the collection and returns it.
        /// </summary>
        public static T AddTo<T>(this ICollection<IDisposable> collection, T item) where T : IDisposable
        {
            collection.Add(item);
            return item;
        }

        public static void AddIfNotContainsAndNotDefaultValue<T>(this IList<T> list, T item)
        {
            // Skips the type's default, null for references and 0 for numbers, and any item
            // list.Contains already finds.
            if (EqualityComparer<T>.Default.Equals(item, default(T)) || list.Contains(item))
            {
                return;
            }
            list.Add(item);
        }

        public static T GetFirstAttribute<T>(this PropertyDescriptor property) where T : Attribute
        {
            // Null when the property carries no attribute of that type.
            return property.Attributes.OfType<T>().FirstOrDefault();
        }
    }

    public static class TypeExtensions
    {
        public static bool IsNumeric(this Type type)
        {
            // Unwraps Nullable<T>, so int? counts as numeric; Char and Boolean do not.
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }

    public static class StringExtensions
    {
        public static bool IsEmpty(this string s)
        {
            // Also true for null.
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Compares two texts so that runs of digits compare by their number ("a9" before "a10").
        /// </summary>
        public static int CompareByNumber(string x, string y, StringComparison comparison)
        {
            if (x == null || y == null)
            {
                return string.Compare(x, y, comparison);
            }
            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i;
                    int sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // With leading zeros trimmed, a longer run is the larger number without
                    // parsing, so runs of any length cannot overflow; "007" and "7" compare equal
                    // and the scan goes on.
                    string nx = x.Substring(si, i - si).TrimStart('0');
                    string ny = y.Substring(sj, j - sj).TrimStart('0');
                    if (nx.Length != ny.Length)
                    {
                        return nx.Length.CompareTo(ny.Length);
                    }
                    int c = string.CompareOrdinal(nx, ny);
                    if (c != 0)
                    {
                        return c;
                    }
                }
                else
                {
                    int si = i;
                    int sj = j;
                    while (i < x.Length && !char.IsDigit(x[i])) i++;
                    while (j < y.Length && !char.IsDigit(y[j])) j++;
                    // When only one side stands at a digit, that side's run is empty, so "a"
                    // against "1" compares "a" with "" and sorts after it.
                    int c = string.Compare(x.Substring(si, i - si), y.Substring(sj, j - sj), comparison);
                    if (c != 0)
                    {
                        return c;
                    }
                }
            }
            // All runs matched, so the side with characters left sorts later: "a1" comes before
            // "a1b", and equal leftovers give 0.
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
