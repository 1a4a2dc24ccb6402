/*
 * A plain holder for price, stock and vendor figures with no logic of its own. Item reads the
 * local and remote stock from it, along with the customer price, the minimum price and the local
 * price bounds.
 */
using CustomerShop.Domain.Areas.Products.Repositories;
using Lds.MongoWrap;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Data.Linq.Mapping;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class PriceSchema
    {
        public float UnitPriceOnly { get; set; }

        /// <summary>
        /// Item's stock properties read null as 0.
        /// </summary>
        public decimal? LocalStockAvailable { get; set; }

        public decimal? RemoteStockAvailable { get; set; }

        public float BestVendorId { get; set; }

        public float FastVendorId { get; set; }

        /// <summary>
        /// The base price that Item.CalculatePrice clamps with the minimum price and the local
        /// bounds.
        /// </summary>
        public float CustomerPrice { get; set; }

        public float CalcedPrice { get; set; }

        public float MinimumPrice { get; set; }

        public float BestDealPrice { get; set; }

        /// <summary>
        /// Null skips this bound in CalculatePrice; a null LocalMinPrice also counts as 0 when
        /// compared with MinimumPrice.
        /// </summary>
        public float? LocalMinPrice { get; set; }

        public float? LocalMaxPrice { get; set; }

        public DateTime LocalShippingDate { get; set; }

        public float CustomersBestPrice { get; set; }

        public DateTime BestShippingDate { get; set; }

        public float BestMinPrice { get; set; }

        public float BestMaxPrice { get; set; }

        public float BestStockAvailable { get; set; }

        public float CustomersFastestPrice { get; set; }

        public DateTime FastShippingDate { get; set; }

        public float FastMinPrice { get; set; }

        public float FastMaxPrice { get; set; }

        public float FastStockAvailable { get; set; }
    }
}
