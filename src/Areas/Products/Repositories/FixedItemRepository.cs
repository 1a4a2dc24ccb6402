/*
 * Supplies line items that exist only in code, not in the product store. A delivery fee is always
 * present, and three fixed-price charges are added only when the current debtor context is
 * customer 15195. FixedItems builds a new dictionary on every access from DebtorService's current
 * context, so the result depends on which customer is active at call time. Ids keeps only the
 * requested ids found in that dictionary, in input order, and maps each one to its item.
 */
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public class FixedItemRepository : Repository
    {
        /// <summary>
        /// Connection setting name for the Repository base class; neither static member in this
        /// class uses it.
        /// </summary>
        protected override string ConnectionStringSettingName { get { return "WebData"; } }
        public static IEnumerable<Item> Ids(IEnumerable<int> itemIds)
        {
            // Reading the property once means the context lookup and dictionary build happen once
            // per call, not once per id. The deferred query captures this snapshot.
            var fixedItems = FixedItems;
            return itemIds
                .Where(fixedItems.ContainsKey)
                .Select(itemId => fixedItems[itemId]);
        }

        public static IDictionary<int, Item> FixedItems
        {
            get
            {
                // When this is null, only the delivery fee is returned.
                var customer = DebtorService.Instance.Context();

                var fixedItems = new Dictionary<int, Item>
                {
                    {
                        9000000, new DeliveryFee
                        {
                            ItemId = 9000000,
                            Text1 = "Leveringsomkostninger"
                        }
                    }
                };
                // These ids continue the 9000000 series, so they cannot collide with the delivery
                // fee key. AddVAT is false on all three.
                if (customer != null && customer.CustomerId == 15195)
                {
                    fixedItems.Add(9000001, new FixedItem
                    {
                        ItemId = 9000001,
                        Text1 = "Tollpost kostnader, pålagt dokumentkontrol",
                        RetailPrice = 96.8m,
                        AddVAT = false
                    });

                    fixedItems.Add(9000002, new FixedItem
                    {
                        ItemId = 9000002,
                        Text1 = "Tollpost kostnader, utleggsprovision",
                        RetailPrice = 159.2m,
                        AddVAT = false
                    });

                    fixedItems.Add(9000003, new FixedItem
                    {
                        ItemId = 9000003,
                        Text1 = "Tollpost kostnader, fakturagebyr",
                        RetailPrice = 132m,
                        AddVAT = false
                    });
                }

                return fixedItems;
            }
        }
    }
}
