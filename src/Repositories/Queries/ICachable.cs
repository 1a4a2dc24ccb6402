/*
 * Gives a query's cache key and the maximum age allowed for a cached result.
 */
using System;

namespace CustomerShop.Domain.Repositories.Queries
{
    public interface ICachable<T>
    {
        string CacheKey { get; }
        TimeSpan MaxAge { get; }
    }
}
