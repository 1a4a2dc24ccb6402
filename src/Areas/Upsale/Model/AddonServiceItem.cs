/*
 * An add-on service sold together with another item. Its price ignores the shop settings and is
 * simply SalesPrice, its sort position is 3, and its quantity always follows the parent line.
 */
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CustomerShop.Domain.Areas.Upsale.Model
{
    public class AddonServiceItem : Item
    {
        public string AppliesToItemType { get; set; }
        public IEnumerable<int> Sizes { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public decimal DefaultMarkup { get; set; }
        /// <summary>
        /// Makes Json.NET include this property even when members are serialized only on opt-in.
        /// </summary>
        [JsonProperty]
        public bool MountInShopOnly { get; set; }

        public override decimal RetailPriceWithoutVAT(ShopSetting settings)
        {
            return SalesPrice;
        }

        public override int SortOrder
        {
            get { return 3; }
        }

        public override bool QuantityFollowsParent
        {
            get { return true; }
            // Assignments are discarded, so the value is always true.
            set { }
        }

        public override IEnumerable<int> OrderQuantiyOptions
        {
            // Range(0, 21) yields the 21 quantities 0 through 20.
            get { return Enumerable.Range(0, 21).ToArray(); }
        }
    }
}
