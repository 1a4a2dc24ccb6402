using System;

namespace CustomerShop.Domain.Repositories.Queries
{
    /// <summary>
    /// Returns false to discard a cached value and load it again.
    /// </summary>
    public interface ICheckCachedResult<T>
    {
        /// <summary>
        /// Checks whether the supplied result from the cache is useful or obsolete
        /// </summary>
        Func<T, bool> SatisfactoryResult { get; }
    }
}
