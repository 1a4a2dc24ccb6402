using System;
using System.Collections.Generic;

namespace CustomerShop.Domain.Utilities
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the first element of each key, in source order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var element in source)
                if (seen.Add(keySelector(element)))
                    yield return element;
        }
    }
}
