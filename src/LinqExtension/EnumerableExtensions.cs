/*
 * LINQ-style helper that returns the element with the smallest key in one pass.
 */
using System;
using System.Collections.Generic;

namespace LinqExtension
{
    /// <summary>
    /// Linqの拡張
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>キーが最小の要素(空ならdefault)</summary>
        public static T FindMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector) where TKey : IComparable<TKey>
        {
            // The flag lets the first element win without comparing to default(TKey), which could
            // otherwise be smaller than every real key.
            var found = false;
            var min = default(T);
            var minKey = default(TKey);
            foreach (var item in source)
            {
                var key = selector(item);
                // Strict less-than keeps the earliest of equal keys: keys 3, 1, 1 return the
                // second element. A null key after the first element throws on CompareTo.
                if (!found || key.CompareTo(minKey) < 0)
                {
                    found = true;
                    min = item;
                    minKey = key;
                }
            }
            // An empty source returns default(T), so a null result can mean either no elements or
            // a null element.
            return min;
        }
    }
}
