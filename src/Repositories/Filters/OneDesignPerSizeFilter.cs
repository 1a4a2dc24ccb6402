/*
 * Reduces a sequence of rims to one rim per size and design pair: the first rim at that pair's
 * lowest retail price. The quantities on that rim object are overwritten with the pair's totals.
 * Results are yielded lazily, grouped by size and then by design. BaseFilter's default passes its
 * input through unchanged.
 */
namespace CustomerShop.Domain.Repositories.Filters
{
    using System.Collections.Generic;
    using System.Linq;
    using Areas.Products.Model;

    public class OneDesignPerSizeFilter : BaseFilter<Rim>
    {
        public override IEnumerable<Rim> Filter(IEnumerable<Rim> source)
        {
            // Materialized once, because the loops below scan the source again for every size and
            // design pair.
            source = source.ToList();

            var sizes = source.Select(s => s.RimSize).Distinct();
            foreach (var size in sizes)
            {
                var designs = source.Where(r => r.RimSize == size).Select(r => r.DesignDescription).Distinct();
                foreach (var design in designs)
                {
                    var designrims = source.Where(r => r.RimSize == size && r.DesignDescription == design).ToList();
                    var cheapestPrice = designrims.Min(r => r.RetailPrice);
                    var cheapest = designrims.FirstOrDefault(r => r.RetailPrice == cheapestPrice);
                    if (cheapest == null)
                    {
                        continue;
                    }
                    // Example: rims of one size and design with 5 and 3 in stock give the cheapest
                    // rim a stock of 8.
                    cheapest.QuantityInStock = designrims.Sum(r => r.QuantityInStock);
                    cheapest.QuantityInRemote = designrims.Sum(r => r.QuantityInRemote);
                    yield return cheapest;
                }
            }
        }
    }

    public abstract class BaseFilter<T>
    {
        public virtual IEnumerable<T> Filter(IEnumerable<T> source)
        {
            return source;
        }
    }
}
