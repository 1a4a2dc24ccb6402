/*
 * Computes an item's sale price from a list of price settings. Find picks the first setting that
 * matches the item's runtime type and, for sized items, rims and tires, also its size and market
 * segment. Add applies that setting's markups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Model.Settings;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class Profit
    {
        public IEnumerable<CustomerShopPriceSetting> ProfitGroups { get; set; } = Enumerable.Empty<CustomerShopPriceSetting>();
        /// <summary>
        /// Prices below 1 give 0, no matching setting passes the raw price through, and a hidden
        /// setting gives 0. Otherwise the result is price plus RelativeMarkup percent plus
        /// AbsoluteMarkup: for example, 200 with 25 and 10 gives 200 + 50 + 10 = 260.
        /// </summary>
        public float Add(Item item)
        {
            var itemPrice = item.CalculatePrice();

            if (itemPrice < 1.0f)
                return 0;

            var priceSetting = Find(item);
            if (priceSetting == null)
                return itemPrice;

            if (priceSetting.IsHidden())
            {
                return 0;
            }

            var relativePrice = ((decimal)itemPrice/100)*priceSetting.RelativeMarkup;
            return (float) ((decimal)itemPrice + relativePrice + priceSetting.AbsoluteMarkup);
        }

        public CustomerShopPriceSetting Find(Item item)
        {
            // Matches the exact runtime type, so a setting for a base type does not match an item
            // of a subclass.
            var typeSelector = ProfitGroups.Where(t => t.ItemType == item.GetType()).ToList();

            // The filters below stack and run lazily at FirstOrDefault, so a setting must pass
            // every filter that applies, and its position in ProfitGroups decides ties.
            IEnumerable<CustomerShopPriceSetting> itemTypeWithSize = typeSelector;
            if (item is ISized)
            {
                if ((item as ISized).GetSize().HasValue)
                {
                    itemTypeWithSize = itemTypeWithSize.Where(i => i.Sizes.Contains((item as ISized).GetSize().Value));
                }
               
            }

            var rim = item as Rim;
            if (rim != null)
            {
                itemTypeWithSize =
                    itemTypeWithSize.Where(i => i.MarketSegment == item.MarketSegment)
                        .Where(i => i.Sizes.Contains(rim.RimSize));
            }

            var tire = item as Tire;
            if (tire != null)
            {
                itemTypeWithSize = itemTypeWithSize.Where(i => i.MarketSegment == item.MarketSegment);
                // A tire without a size only matches settings whose Sizes contain 18.
                if (tire.Size.HasValue)
                    itemTypeWithSize = itemTypeWithSize.Where(i => i.Sizes.Contains(tire.Size.Value));
                else
                    itemTypeWithSize = itemTypeWithSize.Where(i => i.Sizes.Contains(18));
            }
            return itemTypeWithSize.FirstOrDefault();
        }
    }
}
