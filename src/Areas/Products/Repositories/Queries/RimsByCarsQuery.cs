/*
 * Returns rims and steel rims that fit any of the given cars, priced for the customer, optionally
 * limited to one design description, with blacklisted manufacturers removed. The SQL's @ItemType
 * placeholder is passed through UnrollTypeMappings with Rim and SteelRim, and the results are read
 * back as two sets in that order, so that call must yield one result set per type.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Utilities;
using CustomerShop.Domain.Areas.Debtor.Services;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    public class RimsByCarsQuery : BaseRimQuery, IQuery<IEnumerable<Rim>>
    {
        private readonly int customerId;
        private readonly string designDescription;
        private readonly int[] carIds;

        public RimsByCarsQuery(IEnumerable<int> carIds, int customerId, string designDescription = null)
        {
            this.customerId = customerId;
            this.designDescription = designDescription;
            this.carIds = carIds.ToArray();
        }

        public IEnumerable<Rim> Execute(IDbConnection connection)
        {
            var query = @"
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, *
                from cs.items i
                inner join inventory.CarItemCombinations ci on i.itemid = ci.itemid
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = ci.itemId
                where (ItemType = @ItemType)
                and IsFloatFixing = 0
                and carid in @carIds
                and (designdescription = @designDescription or  @designDescription is null)";

            query = UnrollTypeMappings(query, typeof(Rim), typeof(SteelRim));

            using (var results = connection.QueryMultiple(query, new { customerId, carIds, designDescription }))
            {
                // Rim rows come before SteelRim rows, and the blacklist is read from the debtor
                // context while the filter runs.
                return results.Read<Rim>().ToList()
                .Concat(results.Read<SteelRim>().ToList())
                .Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId))
                .ToList()
                ;
            }
        }
    }
}
