/*
 * An abstract base for shop items, mapped to one table where the ItemType column picks the
 * subtype, with only marked members serialized to JSON. Byte columns hold 0/1 flags exposed as
 * bool properties. The stock figures from PriceSchema and the RS column combine into stock totals,
 * stock rates and allowed order quantities. Prices come from the debtor context: the net price
 * from its profit rule and the gross price from its VAT service, so both depend on DebtorService
 * having a current context.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Text.RegularExpressions;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Model;
using Lds.MongoWrap;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using CustomerShop.Domain.Areas.Customer.Services;

namespace CustomerShop.Domain.Areas.Products.Model
{
    [InheritanceMapping(Code = 1, Type = typeof(Rim), IsDefault = true)]
    [InheritanceMapping(Code = 2, Type = typeof(SteelRim))]
    [InheritanceMapping(Code = 4, Type = typeof(Tire))]
    [InheritanceMapping(Code = 6, Type = typeof(UpsaleItem))]
    [InheritanceMapping(Code = 8, Type = typeof(Service))]
    [Table]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Item : PriceSchema, IItemVATGroupCodeProvider
    {
        /// <summary>
        /// A shared compiled pattern that finds the first run of digits in deliveryTime.
        /// </summary>
        private static readonly Regex deliveryTimeRegex = new Regex("\\d{1,}", RegexOptions.Compiled);

        [Column]
        internal string deliveryTime;

        /// <summary>
        /// This and the other flag columns hold 1 for true; any other stored value reads as false.
        /// </summary>
        [Column]
        private byte isRemnant;

        [Column(Name = "QtyRS")]
        private decimal? quantityRS;

        [Column]
        [JsonProperty]
        protected MarketSegmentType? marketSegment;

        [Column]
        private byte isBargain;

        [Column]
        private byte isBestseller;

        [Column]
        private byte isNews;

        [Column]
        private byte designHighlight;

        /// <summary>
        /// Builds a new dictionary on each read and covers only Rim, SteelRim and Tire, with the
        /// same codes as the mapping attributes on the class.
        /// </summary>
        public static IDictionary<Type, int> TypeCodeMappings
        {
            get
            {
                var typeCodeMappings = new Dictionary<Type, int>();
                typeCodeMappings.Add(typeof(Rim), 1);
                typeCodeMappings.Add(typeof(SteelRim), 2);
                typeCodeMappings.Add(typeof(Tire), 4);

                return typeCodeMappings;
            }
        }

        public abstract int SortOrder { get; }

        public virtual string GetNote(Order order, DebtorContext context)
        {
            return "";
        }
        
        [Column]
        [JsonProperty]
        public virtual int ItemId { get; set; }

        [Column]
        public decimal SalesPrice { get; set; }

        [Column]
        public decimal RetailPrice { get; set; }

        /// <summary>
        /// The net price is whatever the debtor context's profit rule returns for this item, cast
        /// to decimal and rounded to two places. Several subclasses override it to return their
        /// stored RetailPrice.
        /// </summary>
        public virtual decimal RetailPriceWithoutVAT(ShopSetting settings)
        {
            var debtorContext= DebtorService.Instance.Context(null);
            
            var price = debtorContext.Profit.Add(this);
            return Math.Round((decimal)price, 2);
        }

        public virtual decimal RetailPriceWithVAT(ShopSetting settings)
        {
            var debtorContext = DebtorService.Instance.Context(null);

            var priceWithoutVAT = this.RetailPriceWithoutVAT(settings);
            // VAT is added only when the shop shows VAT-inclusive prices. The VAT service's result
            // is returned without further rounding, while the net branch rounds.
            if (settings.PricesIncludeVAT)
            {
                var itemPrice    = VAT.Models.Price.WithoutVAT(priceWithoutVAT);
                var itemWithVAT = debtorContext.VATService.Update(itemPrice, this, CustomerService.Instance.Context());
                
                return itemWithVAT.AmountWithVAT;
            }
            else
            {
                return Math.Round(priceWithoutVAT, 2);
            }
        }

        /// <summary>
        /// The discriminator: its value selects the subclass by the InheritanceMapping codes, and
        /// Rim is the default for codes not listed.
        /// </summary>
        [Column(Name = "ItemType", IsDiscriminator = true)]
        [JsonProperty]
        public int ItemType { get; set; }

        [Column]
        [JsonProperty]
        public string ImagePathSmall { get; set; }

        [Column]
        [JsonProperty]
        public string ImagePathNormal { get; set; }


        [Column]
        [JsonProperty]
        public string ImagePathLarge { get; set; }

        [Column]
        [JsonProperty]
        public virtual string Text1 { get; set; }

        [Column]
        [JsonProperty]
        public string Text2 { get; set; }

        [Column]
        public string ItemNo { get; set; }

        [Column]
        [JsonProperty]
        private string CountryOfOrigin { get; set; }

        [Column(Name = "WarantyMonths")]
        public int? WarrantyMonths { get; set; }

        public TimeSpan AdditionalDeliveryTime
        {
            get
            {
                // Takes the days from the first run of digits, e.g. '5-7' gives 5 days. Null,
                // blank or digit-free text, or a number too large for int, gives zero.
                if (string.IsNullOrWhiteSpace(deliveryTime)) return TimeSpan.Zero;
                var match = deliveryTimeRegex.Match(deliveryTime);
                if (!match.Success) return TimeSpan.Zero;
                int days;
                int.TryParse(match.Value, out days);
                return TimeSpan.FromDays(days);
            }
        }

        public string CountryOfOriginFlagName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CountryOfOrigin)) return null;
                // Changes the image extension to png, e.g. 'ger.jpg' becomes 'ger.png'.
                return CountryOfOrigin.Replace("jph", "png").Replace("jpg", "png");
            }
        }

        public string CountryOfOriginName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CountryOfOriginFlagName)) return null;
                var parts = CountryOfOriginFlagName.Split('.');

                if (parts.Length == 0) return null;

                // Maps the part before the first dot to a country name. Some codes share a name,
                // and unknown codes give null.
                switch (parts[0])
                {
                    case "ger":
                        return "Tyskland";
                    case "usa":
                        return "USA";
                    case "chi":
                    case "chn":
                        return "Kina";
                    case "hol":
                        return "Holland";
                    case "tai":
                        return "Taiwan";
                    case "jap":
                        return "Japan";
                    case "net":
                        return "Holland";
                    case "ita":
                        return "Italien";
                    case "fra":
                        return "Frankrig";
                    case "cze":
                        return "Tjekkiet";
                    case "uk":
                        return "Storbritannien";
                }

                return null;
            }
        }

        public bool IsReadonly { get; set; }

        public virtual bool QuantityFollowsParent { get; set; }

        [Column]
        [JsonProperty]
        public string DesignDescription { get; set; }

        [Column]
        [JsonProperty]
        public string Manufacturer { get; set; }
        [JsonProperty]
        public string ManufacturerId { get; set; }


        [Column]
        public DateTime? OrderBeforeDate { get; set; }

        [Column]
        [JsonProperty]
        public DateTime? NextShippingDate { get; set; }

        [Column]
        public DateTime? DeliveryPurchase { get; set; }

        public virtual MarketSegmentType MarketSegment
        {
            get
            {
                // A null or Undefined segment falls back to Fashion.
                return marketSegment.HasValue && marketSegment.Value != MarketSegmentType.Undefined ? marketSegment.Value : MarketSegmentType.Fashion;
            }
        }

        public bool IsBargain
        {
            get { return isBargain == 1; }
            set { isBargain = (byte)(value ? 1 : 0); }
        }

        public bool IsBestSeller
        {
            get { return isBestseller == 1; }
            set { isBestseller = (byte)(value ? 1 : 0); }
        }

        public bool IsNews
        {
            get { return isNews == 1; }
            set { isNews = (byte)(value ? 1 : 0); }
        }

        public bool IsDesignHighlight
        {
            get { return designHighlight == 1; }
            set { designHighlight = (byte)(value ? 1 : 0); }
        }

        public decimal TotalQuantityInStock
        {
            get
            {
                // Remnant items count only their own stock. Other items add the absolute gap
                // between remote and RS quantity, e.g. local 2, RS 1 and remote 5 gives 3 + 4 = 7.
                if (IsRemnant) return QuantityInStock;
                return QuantityInStock + Math.Abs(QuantityInRemote - QuantityInRS);
            }
        }

        public int StockRate
        {
            get
            {
                // Returns 0 for no stock, 1 for under 4 (negative totals included) and 2 for 4 or
                // more.
                if (TotalQuantityInStock == 0) return 0;
                if (TotalQuantityInStock < 4) return 1;
                return 2;
            }
        }

        public int AdvancedStockRate
        {
            get
            {
                // Lower is better: 0 when own stock alone reaches 4, 1 when the total does, 2 for
                // any stock, and 3 for none or a negative total.
                if (QuantityInStock >= 4)
                    return 0;        //Stock >= 4

                if (TotalQuantityInStock >= 4)
                    return 1;

                if (TotalQuantityInStock > 0)
                    return 2;

                return 3;
            }
        }

        public virtual IEnumerable<int> OrderQuantiyOptions
        {
            get
            {
                // Offers 0 to 20, capped by total stock. For remnants, a quantity stays if it is a
                // multiple of 4 or its remainder mod 4 does not exceed the stock's, e.g. stock 6
                // gives 0, 1, 2, 4, 5, 6. ToArray fixes the result when the property is read.
                var quantityOptions = Enumerable.Range(0, 21)
                    .Where(orderQty => orderQty <= TotalQuantityInStock);

                if (IsRemnant)
                {
                    quantityOptions = quantityOptions
                        .Where(orderQty => orderQty % 4 == 0 || TotalQuantityInStock % 4 >= (orderQty % 4));
                }

                return quantityOptions.ToArray();
            }
        }

        public bool IsRemnant
        {
          get { return isRemnant == 1; }
          set { this.isRemnant = (byte)(value ? 1 : 0); }
        }

        public virtual string AlphabeticSortItem
        {
            get { return Text1; }
        }

        public decimal QuantityInStock
        {
          // Own stock includes the RS quantity, but the setter writes only the local part, so
          // setting 5 with RS 2 reads back 7.
          get { return (this.LocalStockAvailable ?? 0) + this.QuantityInRS; }
          set { this.LocalStockAvailable = value; }
        }

        public decimal QuantityInRemote
        {
          get { return this.RemoteStockAvailable ?? 0; }
          set { this.RemoteStockAvailable = value; }
        }

        public decimal QuantityInRS
        {
          get { return this.quantityRS ?? 0; }
          set { this.quantityRS = value; }
        }

        public DateTime? CalculateExpectedDelivery(ShopSetting settings)
        {
          if (!NextShippingDate.HasValue)
            return null;

          // Dates more than two years from now, in either direction, are treated as unknown.
          if (NextShippingDate.Value < DateTime.UtcNow.AddYears(-2))
            return null;

          if (NextShippingDate.Value > DateTime.UtcNow.AddYears(2))
            return null;

          // Adds both delivery offsets before the FirstWeekday adjustment.
          return (NextShippingDate.Value.Add(settings.InitialDeliveryTime)).Add(settings.ExtraDeliveryTime).FirstWeekday();
        }

        public float CalculatePrice()
        {
          // Picks the first bound that applies. The minimum price wins if it reaches the customer
          // price and exceeds the local minimum (null counts as 0); then the local minimum, then
          // the local maximum. E.g. with customer 100, minimum 80 and local bounds 90 to 120, the
          // result is 100; customer 70 gives 90 and customer 130 gives 120.
          if (MinimumPrice >= CustomerPrice && MinimumPrice > LocalMinPrice.GetValueOrDefault())
            return MinimumPrice;

          if (LocalMinPrice.HasValue && LocalMinPrice.GetValueOrDefault() >= CustomerPrice)
            return LocalMinPrice.Value;

          if (LocalMaxPrice.HasValue && LocalMaxPrice.Value <= CustomerPrice)
            return LocalMaxPrice.Value;

          return CustomerPrice;
        }

        /// <summary>
        /// Every item reports the regular VAT group.
        /// </summary>
        public ItemVATGroupCode ItemVATGroupCode { get => ItemVATGroupCode.Regular; }
    }
}
