using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Repositories.Queries;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Products.Repositories.Extensions
{
    public static class ItemExtensions
    {
        /// <summary>
        /// An item is sales ready when its manufacturer is not blacklisted, its total stock is
        /// above zero and its retail price with VAT under the shop setting is above zero.
        /// </summary>
        public static IEnumerable<T> ItemIsSalesReady<T>(this IEnumerable<T> items, DebtorContext context) where T : Item
        {
            return items
                .Where(p => !context.ManufacturerBlackList.Contains(p.ManufacturerId))
                .Where(i => i.TotalQuantityInStock > 0)
                .Where(i => i.RetailPriceWithVAT(context.ShopSetting) > 0);
        }

        public static Item Item(this ItemRepository repository, DebtorContext context, int itemId)
        {
            return Item(repository, context.CustomerId, itemId);
        }

        public static Item Item(this ItemRepository repository, int customerId, int itemId)
        {

            var q = new ItemsByIdsQuery(customerId, new[] { itemId } );

            var items = repository.Query(q);

            // ItemsByIdsQuery always adds a PaymentFee last, so the item is picked by its id; a
            // missing or filtered-out id gives null.
            return items.FirstOrDefault(i => i.ItemId == itemId);
        }

        public static T Item<T>(this ItemRepository repository, DebtorContext context, int itemId) where T : Item
        {
            var q = new ItemsByIdsQuery(context.CustomerId, new[] { itemId });
                        
            var items = repository.Query(q);            

            // Returns null when the item is not a T.
            return items.FirstOrDefault(i => i.ItemId == itemId) as T;
        }

        public static Item Service(this ItemRepository repository, DebtorContext context, Rim rim)
        {
            // Picks the service item by rim size: 16 and below, 17 to 19, and above 19.
            int itemId = rim.RimSize <= 16 ? 201298 : rim.RimSize <= 19 ? 201299 : 201300;
            var q = new ItemsByIdsQuery(context.CustomerId, new[] { itemId } );

            var items = repository.Query(q);

            return items.FirstOrDefault(i => i.ItemId == itemId);
        }

       

        public static Item Fee(this ItemRepository repository, DebtorContext context)
        {
            // PaymentFee is appended after the queried items, so the fee item is picked by its id;
            // null when it is not found or filtered out.
            var q = new ItemsByIdsQuery(context.CustomerId, new[] { 8002000 });

            var items = repository.Query(q);

            return items.FirstOrDefault(i => i.ItemId == 8002000);
        }
    }
}
