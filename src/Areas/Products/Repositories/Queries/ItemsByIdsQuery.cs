/*
 * Fetches items by id for one customer from five typed result sets, adds items from the
 * fixed-item, add-on-service and item-group repositories, filters out blacklisted manufacturers
 * and appends a payment fee. Each SQL statement selects one item type with the customer's prices
 * and renames columns whose database names differ from the model properties. The blacklist comes
 * from the debtor context of the current call, read through the Context property.
 */
using CustomerShop.Domain.Areas.AddonServices.Repositories;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    public class ItemsByIdsQuery : IQuery<IEnumerable<Item>>
    {
        private readonly int customerId;
        private readonly IEnumerable<int> itemIds;

        public ItemsByIdsQuery(int customerId, IEnumerable<int> itemIds)
        {
            this.customerId = customerId;
            this.itemIds = itemIds;
        }

        public IEnumerable<Item> Execute(IDbConnection connection)
        {
            var query = @"
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId where ItemType = 1 and i.itemId in @itemIds
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId where ItemType = 2 and i.itemId in @itemIds
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId where ItemType = 4 and i.itemId in @itemIds
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId where ItemType = 6 and i.itemId in @itemIds
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId where ItemType = 8 and i.itemId in @itemIds
            ";

            // Dapper expands @itemIds into an IN list; each Read consumes the next result set, so
            // their order must match the statements: types 1, 2, 4, 6 and 8 as Rim, SteelRim,
            // Tire, UpsaleItem and Service.
            using (var results = connection.QueryMultiple(query, new { customerId, itemIds }))
            {
                // Service items pass the blacklist check whatever their manufacturer, and the
                // PaymentFee is added after the filter, so every result ends with one fee even
                // when no id matches; callers therefore pick items by id.
                return results.Read<Rim>().ToList()
                .Concat<Item>(results.Read<SteelRim>().ToList())
                .Concat(results.Read<Tire>().ToList())
                .Concat(results.Read<UpsaleItem>().ToList())
                .Concat(results.Read<Service>().ToList())
                .Concat(FixedItemRepository.Ids(itemIds))
                .Concat(AddonServicesRepository.Ids(itemIds, false))
                .Concat(ItemGroupRepository.Ids(itemIds))
                .Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId) || i is Service)
                .Concat(new[] { new PaymentFee() })
                .ToList()
                ;

            }
        }

        protected DebtorContext Context
        {
            get
            {
                return DebtorService.Instance.Context();
            }
        }
    }
}
