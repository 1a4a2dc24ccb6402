/*
 * A group item that sorts first (SortOrder 0) and offers order quantities 0 to 20 whatever the
 * stock, unlike the stock-limited list in Item.
 */
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class ItemGroup : Item
    {
        public override int SortOrder
        {
            get { return 0; }
        }

        public override IEnumerable<int> OrderQuantiyOptions
        {
            get
            {
                return Enumerable.Range(0, 21);
            }
        }
    }
}
