/*
 * A payment fee line with a fixed item id and name. Its stored RetailPrice is the net price, and
 * the gross price inherited from Item adds VAT when the shop shows VAT-inclusive prices.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.VAT.Models;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class PaymentFee : Item, IContextPriced
    {
        /// <summary>
        /// The fee is set from the order's chosen payment when it is added, so repricing keeps it.
        /// </summary>
        public bool UpdatePrice(Order order, DebtorContext context, IDictionary<OrderLine, Item> orderLineItems)
        {
            return false;
        }

        public override decimal RetailPriceWithoutVAT(ShopSetting settings)
        {
            return this.RetailPrice;
        }

        public override int ItemId
        {
          // Only the getter is overridden, so an assigned id never shows up on reads.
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
            // Always a single unit.
            get { return new[] {1}; }
        }
    }
}
