using System;
using System.Web.Caching;

namespace CustomerShop.Domain.Utilities
{
    public static class CacheExtensions
    {
        /// <summary>
        /// Returns the value cached under key unless it is missing or satisfactoryResult rejects
        /// it; otherwise loads it and caches it for maxAge. A null load is returned uncached.
        /// </summary>
        public static T Ensure<T>(this Cache cache, string key, TimeSpan maxAge, Func<T> load, Func<T, bool> satisfactoryResult = null)
        {
            var cached = cache[key];
            if (cached is T && (satisfactoryResult == null || satisfactoryResult((T)cached)))
                return (T)cached;

            var result = load();
            if (result != null)
                cache.Insert(key, result, null, DateTime.UtcNow.Add(maxAge), Cache.NoSlidingExpiration);
            return result;
        }
    }
}
