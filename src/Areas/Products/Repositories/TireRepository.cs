/*
 * Looks up tires (ItemType 4 in these queries) and tire metadata. Most queries join
 * customer-specific prices through [price].CustomerPrices. ByCar and BySize both build a size
 * string and share DoGetBySize. Every method that returns tires or manufacturers removes items
 * whose manufacturer is on the blacklist of the current DebtorService context. The remaining
 * methods list manufacturers, group design names by season, count stock per size and group tires
 * by size.
 */
using DapperExtensions.Mapper;
using System;
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Products.Model;
using System.Data;
using Dapper;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Model;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Services;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public class TireRepository : ItemRepository
    {
        public IEnumerable<Tire> ByCar(ShopSetting setting, int customerId, Car car, string freetext = null, string rimsize = null)
        {
            // An explicit rimsize takes precedence over the car's original tyre size.
            return DoGetBySize(customerId, freetext, rimsize ?? car.OriginalTyreSize);
        }
        
        public IEnumerable<Tire> BySize(ShopSetting setting, int customerId, int width, int height, int rimsize, string freetext = null)
        {
            string size = String.Empty;

            // For example, width 205, height 55 and rimsize 16 give "205/55-16". If any part is
            // zero or negative, the string stays empty, which turns off the size filter.
            if (width > 0 && height > 0 && rimsize > 0)
                size = $"{width}/{height}-{rimsize}";

            return DoGetBySize(customerId, freetext, size);
        }

        /// <summary>
        /// An empty size or freetext turns off that condition in the SQL, and a null freetext is
        /// sent as empty. Freetext matches a manufacturer prefix, any part of Text1, or the exact
        /// item id as text.
        /// </summary>
        IEnumerable<Tire> DoGetBySize(int customerId, string freetext, string size)
        {
            string queryString = @"
                            select i.WarantyMonths as WarrantyMonths, i.qtyOnStock as QuantityInStock, i.qtyRemote as QuantityInRemote, i.QtyRS as QuantityInRS, * 
                            from cs.items i
                            inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                            where (@tyresize = '' or i.tyresize = @tyresize)
                            and   (@freetext = '' or (i.Manufacturer like @freetext + '%' or i.Text1 like '%' + @freetext + '%' or cast(i.itemid as varchar) = @freetext))
                            and   ItemType = 4";

            var context = DebtorService.Instance.Context();
            using (IDbConnection connection = this.OpenConnection())
            {
                var result = connection.Query<Tire>(queryString, new { TyreSize = size, customerId = customerId, freetext = freetext ?? string.Empty });
                // ToList runs the query and the filter while the connection is still open.
                result = result.Where(r => !context.ManufacturerBlackList.Contains(r.ManufacturerId)).ToList();
                
                return result;
            }
        }
        
        /// <summary>
        /// Manufacturer and design must match exactly. The blacklist is applied to the list read
        /// before the connection closed.
        /// </summary>
        public IEnumerable<Tire> ByManufacturerAndDesign(ShopSetting setting, int customerId, string manufacturer, string design)
        {
            var context = DebtorService.Instance.Context();
            var query = @"
                select distinct i.DesignDescription, WarantyMonths as WarrantyMonths, i.qtyOnStock as QuantityInStock, i.qtyRemote as QuantityInRemote, i.QtyRS as QuantityInRS, *
                from cs.items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where i.manufacturer = @manufacturer
                and i.designDescription = @design
                and i.itemType = 4";

            IEnumerable<Tire> result;
            using (var connection = OpenConnection())
            {
                result = connection.Query<Tire>(query, new { manufacturer = manufacturer, design = design, customerId = customerId }).ToList();
            }
            result = result.Where(r => !context.ManufacturerBlackList.Contains(r.ManufacturerId)).ToList();
            return result;
        }

        public IEnumerable<Manufacturer> Manufacturers(int customerId)
        {
            // The key carries the customer id, so each customer has its own entry, and
            // DoGetManufacturers supplies the value.
            return this.Cached(string.Concat("Manufacturers_", customerId), this.DoGetManufacturers);
        }

        private IEnumerable<Manufacturer> DoGetManufacturers()
        {
            var context = DebtorService.Instance.Context();
            // DISTINCT applies to id, name and segment together, so a manufacturer with several
            // market segments appears once per segment.
            string query = @"select distinct i.manufacturerId as Id, i.manufacturer as Name, i.MarketSegment as MarketSegment
	                from cs.items i
	                where ItemType = @itemType
	                order by i.manufacturer";

            IEnumerable<Manufacturer> result;
            using (var connection = OpenConnection())
            {
                result = connection.Query<Manufacturer>(query, new { itemType = 4}).ToList();
            }
            result = result.Where(r => !context.ManufacturerBlackList.Contains(r.Id)).ToList();
            return result;
        }

        public IDictionary<SeasonType, IEnumerable<string>> Designs(string manufacturer)
        {
            var query = @"select distinct i.DesignDescription, i.TyreSeason, i.ItemType
	            from cs.items i
	            where Manufacturer = @manufacturer
	            and   ItemType = 4
	            order by i.DesignDescription";

            using (var connection = this.OpenConnection())
            {
                var items = connection.Query<Tire>(query, new { manufacturer = manufacturer });

                // GroupBy keeps the query order, so the design names stay alphabetical within each
                // season.
                return items.GroupBy(d => d.Season).ToDictionary(d => d.Key, e => e.Select(v => v.DesignDescription));
            }
        }

        public IEnumerable<KeyValuePair<string, int>> StockBySize(int customerId, string[] sizes)
        {
            var query = @"
                select distinct(tyresize) as [Size], count(*) over (PARTITION BY tyresize) AS [Count]
                from cs.items i
                where tyresize in @sizes";

            dynamic[] result;
            using (IDbConnection connection = this.OpenConnection())
            {
                result = connection.Query(query, new { CustomerId = customerId, sizes = sizes }).ToArray();
            }

            return result.Select(size => new KeyValuePair<string, int>(size.Size, size.Count)).ToList();
        }


        /// <summary>
        /// Returns one entry per requested size that still has tires after the blacklist filter.
        /// Requested sizes without matches have no key.
        /// </summary>
        public IDictionary<string, IEnumerable<Tire>> BySizes(int customerId, IEnumerable<string> tyreSizes)
        {
            var context = DebtorService.Instance.Context();
            using (var connection = OpenConnection())
            {
                var result = connection.Query<Tire>(@"
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * 
                from cs.items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                where i.tyresize in @tyreSizes
                and ItemType = 4", new
                { customerId = customerId, tyreSizes = tyreSizes });
                
                return result.Where(r => !context.ManufacturerBlackList.Contains(r.ManufacturerId)).GroupBy(d => d.TyreSize).ToDictionary(k => k.Key, s => s.Where(t => t.TyreSize == s.Key));
            }
        }
    }

    /// <summary>
    /// Maps the three quantity properties of Tire to their cs.items column names. AutoMap then maps
    /// the remaining properties by name.
    /// </summary>
    public sealed class TireMapper : ClassMapper<Tire>
    {
        public TireMapper()
        {
            this.Map(f => f.QuantityInRemote).Column("QtyRemote");
            this.Map(f => f.QuantityInStock).Column("QtyOnStock");
            this.Map(f => f.QuantityInRS).Column("QtyRS");
            this.AutoMap();
        }
    }
}
