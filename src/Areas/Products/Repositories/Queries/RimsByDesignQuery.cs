/*
 * Returns the rims and steel rims of one design description, priced for the customer, without
 * blacklisted manufacturers and with one item per design and rim size.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Utilities;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    public class RimsByDesignQuery : BaseRimQuery, IQuery<IEnumerable<Rim>>
    {
        private readonly int customerId;
        private readonly string designDescription;

        public RimsByDesignQuery(int customerId, string designDescription)
        {
            this.customerId = customerId;
            this.designDescription = designDescription;
        }

        public IEnumerable<Rim> Execute(IDbConnection connection)
        {
            var query = @"
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, *                
                from cs.items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where i.designdescription = @designDescription
                and (ItemType = @ItemType)
            ";

            // The result is read back as a Rim set then a SteelRim set, so the unrolled query must
            // list them in that order.
            query = UnrollTypeMappings(query, typeof(Rim), typeof(SteelRim));

            using (var results = connection.QueryMultiple(query, new { customerId, designDescription }))
            {
                // Because Rim rows are concatenated first, a rim and a steel rim of the same
                // design and size leave the rim; e.g. rows of sizes 17, 17 and 18 give two items,
                // keyed as the design text followed by the size.
                return results.Read<Rim>().ToList()
                .Concat(results.Read<SteelRim>().ToList())
                  .Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId))
                .DistinctBy(p => p.DesignDescription + p.RimSize)                
                .ToList();
            }
        }
    }
}
