using System.Collections.Generic;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.VAT.Models;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.Products.Model
{
    /// <summary>
    /// Basket line for the payment fee. Its item id and text are fixed, whatever is stored.
    /// </summary>
    public class PaymentFee : Item
    {
        /// <summary>
        /// Skips the profit calculation in Item, so the stored RetailPrice is used directly as the
        /// net price.
        /// </summary>
        public override decimal RetailPriceWithoutVAT(ShopSetting settings)
        {
            return this.RetailPrice;
        }

        /// <summary>
        /// A constant id, so every payment fee line shares this ItemId.
        /// </summary>
        public override int ItemId
        {
          get => 9000010;
        }

        public override string Text1
        {
            get => "Betalingsgebyr";
        }

        public override int SortOrder
        {
            get { return 7; }
        }

        public override IEnumerable<int> OrderQuantiyOptions
        {
            get { return new[] {1}; }
        }
    }
}
