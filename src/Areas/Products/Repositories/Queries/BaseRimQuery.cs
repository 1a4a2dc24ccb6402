/*
 * Searches rims, steel rims and tires by text for one customer in a single round trip.
 * UnrollTypeMappings copies one SQL template per item type. ItemsByTextQuery.Execute sends the
 * joined batch through QueryMultiple and reads one result set per type. It merges the results and
 * drops any item whose manufacturer is on the debtor context's blacklist, which comes from
 * DebtorService.
 */
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Repositories.Queries;
using System.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using Dapper;
using CustomerShop.Domain.Areas.Debtor.Model;
using System.Globalization;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{


    public abstract class BaseRimQuery
    {
        public static string UnrollTypeMappings(string sql, params Type[] types)
        {
            return string.Join(Environment.NewLine, types.Select(type => sql.Replace("@ItemType", Item.TypeCodeMappings[type].ToString(CultureInfo.InvariantCulture))));
        }

        protected DebtorContext Context
        {
            get
            {
                return DebtorService.Instance.Context();
            }
        }
    }

    public class ItemsByTextQuery : BaseRimQuery, IQuery<IEnumerable<Item>>
    {
        private readonly int customerId;
        private readonly string _text;
        private readonly IEnumerable<int> itemIds;

        public ItemsByTextQuery(int customerId, string text)
        {
            this.customerId = customerId;
            _text = text;
        }

        public IEnumerable<Item> Execute(IDbConnection connection)
        {
            var query = @"
                select top 200 WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * 
                from cs.items i inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId 
                where ItemType = @ItemType
                and (i.Text1 like  @text + '%' or
                i.Text2 like  @text + '%' or 
                i.Manufacturer like  @text + '%' or 
                i.ItemNo like  @text + '%') ";

            // The type order here must match the order of the Read calls below, because each Read
            // consumes the next result set.
            query = UnrollTypeMappings(query, typeof(Rim), typeof(SteelRim), typeof(Tire));

            using (var multi = connection.QueryMultiple(query, new { text = this._text, customerId = this.customerId }))
            {
                var rims = multi.Read<Rim>().ToList();
                var steelRims = multi.Read<SteelRim>().ToList();
                var tires = multi.Read<Tire>().ToList();
                var items = Enumerable.Empty<Item>().Concat(rims).Concat(steelRims).Concat(tires);

                // The limit of 200 rows applies to each statement, so up to 600 items can be found
                // before this filter. Context is read again for each item, and the final ToList
                // runs the filter before the reader is disposed.
                return items.Where(i => !Context.ManufacturerBlackList.Contains(i.ManufacturerId)).ToList();
            }
        }

        protected DebtorContext Context
        {
            get
            {
                return DebtorService.Instance.Context();
            }
        }
    }
}
