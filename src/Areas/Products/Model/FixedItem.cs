/*
 * A fixed-price item whose stored RetailPrice is never repriced from context: UpdatePrice leaves
 * it alone and returns false. RetailPriceWithVAT adds VAT through the debtor context's VAT service
 * only when the shop shows prices with VAT and AddVAT is set. Otherwise it returns the stored
 * price as it is.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Extensions;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Services;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class FixedItem : Item, IContextPriced
    {
      public bool UpdatePrice(Basket.Model.Order order, Debtor.Model.DebtorContext context, System.Collections.Generic.IDictionary<Basket.Model.OrderLine, Item> orderLineItems)
      {
        return false;
      }

      public override int SortOrder
      {
        get { return 5; }
      }

      /// <summary>
      /// Opts this item into VAT when the shop shows VAT-inclusive prices; when false, the stored
      /// price is shown unchanged.
      /// </summary>
      public bool AddVAT { get; set; }
      public override decimal RetailPriceWithoutVAT(Debtor.Model.ShopSetting settings)
      {
        // Returned without rounding, unlike the base version in Item.
        return this.RetailPrice;
      }
      public override decimal RetailPriceWithVAT(Debtor.Model.ShopSetting settings)
      {
        var customerContext = CustomerService.Instance.Context();
        var debtorContext = DebtorService.Instance.Context(null);

        var priceWithoutVAT = this.RetailPriceWithoutVAT(settings);

        if(settings.PricesIncludeVAT && this.AddVAT)
        {
          var price             = VAT.Models.Price.WithoutVAT(priceWithoutVAT);
          var priceMaybeWithVAT = debtorContext.VATService.Update(price, this, customerContext);
          return priceMaybeWithVAT.AmountWithVAT;
        }
        else
        {
          return priceWithoutVAT;
        }
      }
      public override IEnumerable<int> OrderQuantiyOptions
      {
        get
        {
            yield return 1;
        }
      }
    }
}
