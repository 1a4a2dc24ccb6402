/*
 * Runs over a batch of entities and returns nothing to the caller.
 */
using System.Collections.Generic;

namespace CustomerShop.Domain.Utilities
{
    public interface IPostLoadProcessor<T>
    {
        void Process(IEnumerable<T> entities);
    }
}
