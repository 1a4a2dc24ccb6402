/*
 * Serves rim data from the item tables. RimMapper maps the quantity columns for Rim. Manufacturers
 * builds a per-customer manufacturer list from two item types and keeps it in the ASP.NET runtime
 * cache for an hour. ByCarAndDesign narrows the rims fitting one car to a design. Both methods
 * drop manufacturers that are blacklisted in the current debtor context.
 */
using DapperExtensions.Mapper;
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Products.Model;
using System.Linq;
using Dapper;
using CustomerShop.Domain.Utilities;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using System.Data;
using System.Web;
using System.Web.Caching;
using System;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Areas.Debtor.Services;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public class RimRepository : ItemRepository
    {
        internal sealed class RimMapper : ClassMapper<Rim>
        {
            public RimMapper()
            {
                this.Map(f => f.QuantityInRemote).Column("QtyRemote");
                this.Map(f => f.QuantityInStock).Column("QtyOnStock");
                this.AutoMap();
            }
        }
        

        /// <summary>
        /// A cache hit is returned at once, so blacklist changes show only after the entry expires.
        /// On a miss, the same query runs once for each item type. The two result sets are reduced
        /// to one entry per name, filtered by the blacklist and sorted by name.
        /// </summary>
        public IEnumerable<Manufacturer> Manufacturers(int customerId)
        {
            var context = DebtorService.Instance.Context();
            var cacheItem = HttpRuntime.Cache[$"Manufacturers{customerId}"] as List<Manufacturer>;
            if (cacheItem != null)
                return cacheItem;

            string queryString = @"
                select distinct i.manufacturerId as Id, i.manufacturer as Name
	            from cs.items i
	            where ItemType = @itemType
	            order by i.manufacturer
            ";
            

            List<Manufacturer> result;
            using (IDbConnection connection = this.OpenConnection())
            {
                var manufacturers = connection.Query<Manufacturer>(queryString, new { itemType = 1, CustomerId = customerId }).Concat(connection.Query<Manufacturer>(queryString, new { itemType = 2, CustomerId = customerId }));

                result = manufacturers.DistinctBy(m => m.Name).Where(i => !context.ManufacturerBlackList.Contains(i.Id)).OrderBy(d => d.Name).ToList();
            }

            // Uses an absolute expiry of one hour from now with no sliding renewal. Cache.Add
            // keeps any entry that another request stored first.
            HttpRuntime.Cache.Add($"Manufacturers{customerId}", result, null, DateTime.UtcNow.AddHours(1), Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);

            return result;
        }

        public IEnumerable<Rim> ByCarAndDesign(string design, int carId, int customerId)
        {
            var context = DebtorService.Instance.Context();
            // The design match ignores case. Rims are ordered by RimSize descending, so the
            // largest come first.
            return this.Query(new RimsByCarsQuery(new int[] { carId }, customerId: customerId)).Where(r => string.Equals(r.DesignDescription, design, StringComparison.InvariantCultureIgnoreCase)).Where(i => !context.ManufacturerBlackList.Contains(i.ManufacturerId)).OrderByDescending(r => r.RimSize).ToList();
        }
    }
}
