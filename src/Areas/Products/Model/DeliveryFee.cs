/*
 * Computes a delivery fee from the debtor's settings. UpdatePrice builds a per-unit charge over
 * tire and rim lines, caps or waives it, adds any address and pickup surcharges, and stores the
 * result in RetailPrice. Both price methods read that stored value, so UpdatePrice must run before
 * they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.VAT.Models;
using Lds.MongoWrap;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class DeliveryFee : Item, IContextPriced
    {
        public override int SortOrder
        {
            get { return 6; }
        }
        
        public bool UpdatePrice(Order order, DebtorContext context, IDictionary<OrderLine, Item> orderLineItems)
        {
          var price = 0m;

          // Only Tire and Rim lines count (SteelRim included), and the charge is skipped for shop
          // pickup or shipping to a dealer; e.g. 50 per unit with 4 tires and 4 rims gives 400.
          if (context.DebtorSetting.PricePerUnit.HasValue && !order.RequiresShopPickup() && !order.ShipToDealer)
            price += context.DebtorSetting.PricePerUnit.Value * orderLineItems.Where(i => i.Value is Tire || i.Value is Rim).Sum(f => f.Key.Quantity);

          // The cap and the free-shipping waiver touch only the per-unit part, because the
          // surcharges below are added afterwards; e.g. 400 is capped to 300, then set to 0 once
          // the order total without shipping reaches the threshold.
          if (context.DebtorSetting.MaxFreight.HasValue && price > context.DebtorSetting.MaxFreight.Value)
            price = context.DebtorSetting.MaxFreight.Value;

          if (context.DebtorSetting.FreeShipping.HasValue)
          {
            var withoutShipping = order.TotalWithoutShipping().AmountWithoutVAT;
            if (withoutShipping >= context.DebtorSetting.FreeShipping.Value)
              price = 0;
          }

          if (order.AddressType == AddressType.Private && context.DebtorSetting.PrivateAddressFee.HasValue)
            price += context.DebtorSetting.PrivateAddressFee.Value;

          if (order.AddressType == AddressType.Business && context.DebtorSetting.BusinessAddressFee.HasValue)
            price += context.DebtorSetting.BusinessAddressFee.Value;

          if (order.ShipToDealer && context.DebtorSetting.ManualPickupFee.HasValue)
            price += context.DebtorSetting.ManualPickupFee.Value;
          
          RetailPrice = price;

            return true;
        }

        public override string GetNote(Order order, DebtorContext context)
        {
            // Shop pickup orders get no note; for other orders the pickup note shows only while
            // the manual pickup fee is unset or zero.
            if (order.RequiresShopPickup()) return "";
            if (!context.DebtorSetting.ManualPickupFee.HasValue || context.DebtorSetting.ManualPickupFee.Value == 0) return "(Gratis ved afhentning i butik)";
            return "";
        }

        public override decimal RetailPriceWithVAT(ShopSetting settings)
        {
            return Math.Round(RetailPrice, 2);
        }

        public override decimal RetailPriceWithoutVAT(ShopSetting settings)
        {
            // The net price is 80% of the stored amount, rounded to two places; e.g. 125 gives
            // 100.00.
            return Math.Round(RetailPrice * 0.8M, 2);
        }

        public override IEnumerable<int> OrderQuantiyOptions
        {
            get { return new[] { 1 }; }
        }
    }
}
