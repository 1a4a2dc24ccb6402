/*
 * Loads featured tires of item type 4 with the customer's prices, then removes those from
 * blacklisted manufacturers using the debtor context of the current call. Candidates need a
 * non-empty large image, at least four in stock, no remnant flag and a bestseller, news or
 * design-highlight flag, and only one item per image survives. The result is keyed per customer
 * and take with a ten-hour age, and SatisfactoryResult reports whether it holds at least three
 * tires.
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

    /// <summary>
    /// Returns up to three featured tires, each with a distinct large image, with the customer's
    /// prices.
    /// </summary>
    public class FeaturedTiresQuery: IQuery<IEnumerable<Tire>>, ICachable<IEnumerable<Tire>>, ICheckCachedResult<IEnumerable<Tire>>
    {
        private readonly int customerId;
        private readonly int take;

        /// <summary>
        /// take defaults to 9 and is part of CacheKey, so different take values are cached under
        /// separate keys.
        /// </summary>
        public FeaturedTiresQuery(int customerId, int take = 9)
        {
            this.customerId = customerId;
            this.take = take;
        }

        public IEnumerable<Tire> Execute(IDbConnection connection)
        {            
            // Keeping rn = 1 per ImagePathLarge leaves the highest ItemId for each image before
            // TOP 3 applies; a tire with no CustomerPrices row for this customer is dropped by the
            // inner join.
            var tires = connection.Query<Tire>(@"
                select * 
                from cs.Items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where i.ItemId in ( 
	                SELECT TOP 3 ItemId 
	                FROM (
		                SELECT  ItemId, 
		                ImagePathLarge, 
		                ROW_NUMBER() OVER(PARTITION BY ImagePathLarge ORDER BY ItemId DESC) rn
		                FROM cs.items
		                WHERE ImagePathLarge is not null
		                AND ImagePathLarge != ''
		                and ItemType = 4
		                and QtyOnStock >= 4
		                and IsRemnant = 0
		                and (IsBestseller = 1 or IsNews = 1 or DesignHighlight = 1)) a
	                WHERE RN = 1
                )",
                            new
                            {
                                customerId,
                                take
                            },
                            buffered: true,
                            commandTimeout: (int)TimeSpan.FromMinutes(5).TotalSeconds)
                            .ToList();

            // exclude items from blacklisted manufacturer
            return tires.Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId)).ToList();

        }
        public string CacheKey
        {
            get
            {
                // Example: customer 5 with the default take gives featuredtires:5:9.
                return string.Format("featuredtires:{0}:{1}", customerId, take);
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

        public Func<IEnumerable<Tire>, bool> SatisfactoryResult => (tires) => tires.Count() >= 3;
    }
}
