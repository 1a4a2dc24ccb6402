/*
 * Loads up to nine featured rims with the customer's prices, then removes those whose manufacturer
 * is on the blacklist of the current debtor context. The SQL keeps non-remnant rows of item type 1
 * with a non-empty large image, at least four in stock and a bestseller, news or design-highlight
 * flag, then keeps one row per image. The cache key, ten-hour age and SatisfactoryResult are
 * exposed through the cache interfaces it implements.
 */
using System;
using CustomerShop.Domain.Repositories.Queries;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Domain.Areas.Products.Model;
    using Dapper;
    using Debtor.Model;
    using Debtor.Services;

    public class FeaturedRimsQuery : IQuery<IEnumerable<Rim>>, ICachable<IEnumerable<Rim>>, ICheckCachedResult<IEnumerable<Rim>>
    {
        private readonly int customerId;

        public FeaturedRimsQuery(int customerId)
        {
            this.customerId = customerId;
        }

        public IEnumerable<Rim> Execute(IDbConnection connection)
        {            
            // Numbering rows per ImagePathLarge by ItemId descending and keeping rn = 1 leaves the
            // highest ItemId for each image; e.g. items 10 and 12 sharing one picture leave only
            // 12. The inner join drops any rim without a CustomerPrices row for this customer.
            var rims = connection.Query<Rim>(@"
                select * 
                from cs.Items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where i.ItemId in ( 
	                SELECT TOP 9 ItemId 
	                FROM (
		                SELECT  ItemId, 
		                ImagePathLarge, 
		                ROW_NUMBER() OVER(PARTITION BY ImagePathLarge ORDER BY ItemId DESC) rn
		                FROM cs.items
		                WHERE ImagePathLarge is not null
		                AND ImagePathLarge != ''
		                and ItemType = 1
                        and QtyOnStock >= 4
		                and IsRemnant = 0
		                and (IsBestseller = 1 or IsNews = 1 or DesignHighlight = 1)) a
	                WHERE RN = 1
            )
            ",
                            new
                            {
                                customerId
                            },
                            buffered: true,
                            commandTimeout: (int)TimeSpan.FromMinutes(5).TotalSeconds)
                            .ToList();

            // exclude items from blacklisted manufacturer
            return rims.Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId)).ToList();
        }
        public string CacheKey
        {
            get
            {
                return string.Format("featuredtires:{0}", customerId);
            }
        }

        public TimeSpan MaxAge
        {
            get
            {
                return TimeSpan.FromHours(10);
            }
        }

        protected CustomerShop.Domain.Areas.Debtor.Model.DebtorContext Context
        {
            get
            {
                return DebtorService.Instance.Context();
            }
        }

        /// <summary>
        /// Counts the list after the blacklist filter, so one blacklisted manufacturer among the
        /// nine picks makes the result fall short.
        /// </summary>
        public Func<IEnumerable<Rim>, bool> SatisfactoryResult => (rims) => rims.Count() >= 9;
    }
}
