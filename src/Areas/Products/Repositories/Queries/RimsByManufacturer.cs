/*
 * Returns the rims and steel rims of one manufacturer, priced for the customer, limited to rows
 * whose size, width, winter flag, RimPCDQty, RimPCD1, offset and stock columns are all set. Rows
 * are collapsed to one per design and rim size after blacklisted manufacturers are removed.
 */
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    public class RimsByManufacturer : BaseRimQuery, IQuery<IEnumerable<Rim>>
    {
        private readonly int customerId;
        private readonly string manufacturerId;

        public RimsByManufacturer(int customerId, string manufacturerId)
        {
            this.customerId = customerId;
            this.manufacturerId = manufacturerId;
        }

        /// <summary>
        /// If the manufacturer itself is on the context's blacklist, every row is filtered out and
        /// the list is empty.
        /// </summary>
        public IEnumerable<Rim> Execute(IDbConnection connection)
        {
            var query = @"
                select distinct i.WarantyMonths as WarrantyMonths, i.qtyOnStock as QuantityInStock, i.qtyRemote as QuantityInRemote, i.QtyRS as QuantityInRS, * 
                from cs.items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where (ItemType = @ItemType)
                and rimsize is not null
                and RimWidth is not null
                and RimIsWinter is not null
                and RimPCDQty is not null
                and RimPCD1 is not null
                and RimOffset is not null
                and QtyOnStock is not null
                and QtyRemote is not null
                and i.manufacturerId = @manufacturerId
            ";

            query = UnrollTypeMappings(query, typeof(Rim), typeof(SteelRim));

          
            using (var results = connection.QueryMultiple(query, new { customerId, manufacturerId }))
            {
                // Rims precede steel rims, so DistinctBy keeps the rim when both share a design
                // and size; the SQL distinct only removes rows identical in every column.
                return results.Read<Rim>().ToList().Concat(results.Read<SteelRim>().ToList())
                    .Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId))
                    .DistinctBy(p => p.DesignDescription + p.RimSize)
                    .ToList()
                ;
            }
            
        }
    }
}
