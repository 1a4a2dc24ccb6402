/*
 * Builds the list of add-on service items offered to a debtor's customer from two sources: TPMS
 * rows read from the database and a fixed in-code set of mounting services plus one fee item.
 * Execute joins the two sources, then runs the combined list through a settings filter, image and
 * text decoration, and finally per-customer pricing taken from the DebtorContext. The decorate
 * steps set properties on the same item instances. DecoratePrice must run last and only once,
 * because it adds markup to SalesPrice. Items whose customer markup has Available set to false are
 * dropped during pricing unless filtering was turned off in the constructor.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.AddonServices.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.AddonServices.Queries
{
    public class AddOnServicesQuery : IQuery<IEnumerable<Item>>
    {
        /// <summary>
        /// Database item id of the TPMS item; the SQL, the image choice, the description text and
        /// the fixed 50 default markup all key on this value.
        /// </summary>
        public const int TpmsWebItemId = 224684;
        private readonly DebtorContext _context;
        /// <summary>
        /// When false, DecoratePrice still prices and returns items whose customer markup has
        /// Available set to false, instead of skipping them.
        /// </summary>
        private readonly bool _filterItemsByAvailability;

        /// <summary>
        /// Filtering by availability is on unless the caller passes false; the context supplies the
        /// customer id, the debtor settings and the per-item markups used later.
        /// </summary>
        public AddOnServicesQuery(DebtorContext context, bool filterItemsByAvailability = true)
        {
            _context = context;
            _filterItemsByAvailability = filterItemsByAvailability;
        }

        public IEnumerable<Item> Execute(IDbConnection connection)
        {
            // The aliases rename database columns to the property names the item type expects, and
            // the trailing * also returns every column under its own name; only rows with ItemType
            // 5 and the TPMS id match.
            var sqlString = @"
                select WarantyMonths as WarrantyMonths, qtyOnStock as QuantityInStock, qtyRemote as QuantityInRemote, QtyRS as QuantityInRS, * 
                from cs.items 
                where ItemType = 5 and itemid = " + TpmsWebItemId;

            IEnumerable<AddonServiceItem> result;

            // The final ToList inside this block materialises the whole combined list before the
            // grid is disposed at the closing brace.
            using (var grid = connection.QueryMultiple(sqlString, new {customerId = _context.CustomerId}))
            {
                // Database rows come first and the fixed items after, so the TPMS item precedes
                // the 21 in-code services in the list.
                result = Enumerable.Empty<AddonServiceItem>()
                        .Concat(grid.Read<AddonServiceItem>().ToList())
                        // Fixed Items
                        .Concat(GetFixedItems().ToList())
                        .ToList()
                    ;
            }

            // Runs before decoration, so items removed here are never decorated or priced.
            result = FilterBySettings(result);

            DecorateImage(result);

            DecorateText(result);

            // DecoratePrice is lazy and mutates SalesPrice, so it is run once here; enumerating the
            // result again does not add the markup again.
            result = DecoratePrice(result).ToList();

            return result;
        }

        /// <summary>
        /// When the debtor has mounting on the car enabled, the list passes through unchanged.
        /// Otherwise every item with an id above 8000000 is removed. That drops all fixed items
        /// (8001001 to 8001020 and 8002000) and keeps the TPMS item 224684. The result is a lazy
        /// Where over the incoming list.
        /// </summary>
        private IEnumerable<AddonServiceItem> FilterBySettings(IEnumerable<AddonServiceItem> items)
        {
            if (_context.DebtorSetting.EnableMountOnCar)
                return items;

            return items.Where(i => i.ItemId <= 8000000);
        }

        /// <summary>
        /// Yields 21 new instances on each enumeration. The first is one "other" fee item covering
        /// sizes 10 to 29. Each mounting variant then gets four size bands: 10-14, 15-16, 17-19 and
        /// 20-29. Enumerable.Range(start, count) gives count values from start, so Range(17, 3) is
        /// 17, 18, 19. DecoratePrice uses DefaultMarkup as the absolute markup when the customer
        /// has no markup row for that id. Because every call builds fresh objects, changes made by
        /// the decorate steps do not carry over to the next call.
        /// </summary>
        public static IEnumerable<AddonServiceItem> GetFixedItems()
        {
            // The only fixed item that is marked IsReadonly and lacks MountInShopOnly;
            // DecorateImage sets its image path to an empty string.
            yield return new AddonServiceItem
            {
                ItemId = 8002000,
                AppliesToItemType = "other",
                DefaultMarkup = 10,
                Sizes = Enumerable.Range(10, 20),
                Text1 = "Miljøafgift, dæk",
                Description = "",
                IsReadonly = true
            };

            // Start of the "complete" band: 62.5 markup for sizes 10 to 14; 8001002 to 8001004
            // continue the same band for 15-16, 17-19 and 20-29.
            yield return new AddonServiceItem
            {
                ItemId = 8001001,
                AppliesToItemType = "complete",
                DefaultMarkup = 62.5M,
                Sizes = Enumerable.Range(10, 5),
                Text1 = "Montering af hjul på bil.",
                Description = @"Montering af hjul på bil. Dækkene er monteret og afbalanceret på fælgene.",
                MountInShopOnly = true 
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001002,
                AppliesToItemType = "complete",
                DefaultMarkup = 62.5M,
                Sizes = Enumerable.Range(15, 2),
                Text1 = "Montering af hjul på bil.",
                Description = @"Montering af hjul på bil. Dækkene er monteret og afbalanceret på fælgene.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001003,
                AppliesToItemType = "complete",
                DefaultMarkup = 62.5M,
                Sizes = Enumerable.Range(17, 3),
                Text1 = "Montering af hjul på bil.",
                Description = @"Montering af hjul på bil. Dækkene er monteret og afbalanceret på fælgene.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001004,
                AppliesToItemType = "complete",
                DefaultMarkup = 62.5M,
                Sizes = Enumerable.Range(20, 10),
                Text1 = "Montering af hjul på bil.",
                Description = @"Montering af hjul på bil. Dækkene er monteret og afbalanceret på fælgene.",
                MountInShopOnly = true
            };


            // Tire items 8001005 to 8001008 carry a 125 markup across the four size bands.
            yield return new AddonServiceItem
            {
                ItemId = 8001005,
                AppliesToItemType = "tire",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(10, 5),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye dæk på gamle fælge, og herefter sat på bilen.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001006,
                AppliesToItemType = "tire",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(15, 2),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye dæk på gamle fælge, og herefter sat på bilen.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001007,
                AppliesToItemType = "tire",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(17, 3),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye dæk på gamle fælge, og herefter sat på bilen.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001008,
                AppliesToItemType = "tire",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(20, 10),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye dæk på gamle fælge, og herefter sat på bilen.",
                MountInShopOnly = true
            };


            // Tire items 8001009 to 8001012 repeat the same bands with an 80 markup and a
            // different text.
            yield return new AddonServiceItem
            {
                ItemId = 8001009,
                AppliesToItemType = "tire",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(10, 5),
                Text1 = "Montering på fælge.",
                Description = @"Montering af nye dæk på gamle fælge.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001010,
                AppliesToItemType = "tire",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(15, 2),
                Text1 = "Montering på fælge.",
                Description = @"Montering af nye dæk på gamle fælge.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001011,
                AppliesToItemType = "tire",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(17, 3),
                Text1 = "Montering på fælge.",
                Description = @"Montering af nye dæk på gamle fælge.",
                MountInShopOnly = true
            };


            yield return new AddonServiceItem
            {
                ItemId = 8001012,
                AppliesToItemType = "tire",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(20, 10),
                Text1 = "Montering på fælge.",
                Description = @"Montering af nye dæk på gamle fælge.",
                MountInShopOnly = true
            };


            // Rim items 8001013 to 8001016 use a 125 markup over the four size bands.
            yield return new AddonServiceItem
            {
                ItemId = 8001013,
                AppliesToItemType = "rim",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(10, 5),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye fælge på gamle dæk, og herefter sat på bilen.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001014,
                AppliesToItemType = "rim",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(15, 2),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye fælge på gamle dæk, og herefter sat på bilen.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001015,
                AppliesToItemType = "rim",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(17, 3),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye fælge på gamle dæk, og herefter sat på bilen.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001016,
                AppliesToItemType = "rim",
                DefaultMarkup = 125,
                Sizes = Enumerable.Range(20, 10),
                Text1 = "Montering på bil.",
                Description = @"Montering af nye fælge på gamle dæk, og herefter sat på bilen.",
                MountInShopOnly = true
            };

            // Rim items 8001017 to 8001020 use an 80 markup over the same bands.
            yield return new AddonServiceItem
            {
                ItemId = 8001017,
                AppliesToItemType = "rim",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(10, 5),
                Text1 = "Montering på dæk.",
                Description = @"Montering af nye fælge på gamle dæk.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001018,
                AppliesToItemType = "rim",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(15, 2),
                Text1 = "Montering på dæk.",
                Description = @"Montering af nye fælge på gamle dæk.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001019,
                AppliesToItemType = "rim",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(17, 3),
                Text1 = "Montering på dæk.",
                Description = @"Montering af nye fælge på gamle dæk.",
                MountInShopOnly = true
            };

            yield return new AddonServiceItem
            {
                ItemId = 8001020,
                AppliesToItemType = "rim",
                DefaultMarkup = 80,
                Sizes = Enumerable.Range(20, 10),
                Text1 = "Montering på dæk.",
                Description = @"Montering af nye fælge på gamle dæk.",
                MountInShopOnly = true
            };
        }

        /// <summary>
        /// Only the TPMS item is changed. It gets a description with an info link whose
        /// data-message attribute holds the HTML text below, and QuantityFollowsParent is set to
        /// true. Every other item keeps the description it already had.
        /// </summary>
        private void DecorateText(IEnumerable<AddonServiceItem> items)
        {
            // This HTML is inserted inside a single-quoted attribute, so it must not contain a
            // single quote or the attribute would end early.
            var message = @"<p>TPMS (Tyre Pressure Monitoring System) er en forkortelse for dæktryksovervågning.</p>" +
                          "<p>Pr. 1 november 2012 skal alle ny typegodkendte personbiler og autocampere solgt i EU udstyres med TPMS.</p>" +
                          "<p>Pr. 1. november 2014 skal alle nyregistrerede (første registrering) personbiler og autocampere i EU være udstyret med et TPMS.</p>" +
                          "<p>Dæktrykket kan måles enten direkte via sensor inde i hjulet eller indirekte via dækkets rullediameter. Hvis bilen anvender direkte måling skal der monteres en sensor i hjulet. En håndholdt TPMS-enhed kan fortælle om der sidder en sensor inde i hjulet.</p>";

            // ToList takes the matches before ForEach runs; when the database returned no TPMS
            // row, nothing changes.
            items.Where(i => i.ItemId == TpmsWebItemId).ToList().ForEach(
                item =>
                {
                    item.Description = "Der kan være behov for et direkte TPMS-system til den valgte bil. TPMS Sensor m. kodning og installation. <a href='javascript:void(0)' class=info-dialog data-caption='Om TPMS' data-message='" + message + "'>Læs mere om TPMS.</a>";
                    item.QuantityFollowsParent = true;
                });
        }

        /// <summary>
        /// Assigns ImagePathNormal to every item by id. The TPMS item gets tpms.gif and item
        /// 8002000 gets an empty string. All others, including every mounting service, get
        /// mechanic.jpg.
        /// </summary>
        private void DecorateImage(IEnumerable<AddonServiceItem> items)
        {
            items.ToList().ForEach(
                item =>
                    {
                        switch (item.ItemId)
                        {
                            case TpmsWebItemId:
                                item.ImagePathNormal = "/Areas/AddonServices/Images/tpms.gif";
                                break;
                            case 8002000:
                                item.ImagePathNormal = "";
                                break;
                            default:
                                item.ImagePathNormal = "/Areas/AddonServices/Images/mechanic.jpg";
                                break;
                        }
                    });
        }

        /// <summary>
        /// Lazy iterator: nothing is priced until the result is enumerated. For each item, the
        /// first customer markup with the same ItemId is used. Without one, a default is built from
        /// DefaultMarkup with Available set to true. The new price is SalesPrice + AbsoluteMarkup +
        /// SalesPrice / 100 * RelativeMarkup. Example: SalesPrice 400, absolute 62.5 and relative 5
        /// give 400 + 62.5 + 20 = 482.5. A default markup leaves RelativeMarkup at 0, so only the
        /// absolute part is added.
        /// </summary>
        private IEnumerable<AddonServiceItem> DecoratePrice(IEnumerable<AddonServiceItem> items)
        {
            foreach (var item in items)
            {
                var markup = _context.AddOnCustomerMarkups.FirstOrDefault(i => i.ItemId == item.ItemId);

                if (markup == null)
                {
                    markup = new AddOnCustomerMarkup(_context.CustomerId, item.ItemId)
                    {
                        AbsoluteMarkup = item.DefaultMarkup,
                        Available = true,
                        ItemId = item.ItemId
                    };

                    // For TPMS without a customer row, the default is replaced by a fixed 50, and
                    // the item's DefaultMarkup is overwritten to match.
                    if (item.ItemId == TpmsWebItemId)
                    {
                        item.DefaultMarkup = 50;
                        markup.AbsoluteMarkup = item.DefaultMarkup;
                        markup.Available = true;
                    }
                }

                // Skipped items are neither priced nor returned; with filtering off they are
                // priced like any other item.
                if (!markup.Available && _filterItemsByAvailability)
                {
                    continue;
                }

                // RelativeMarkup is a percentage of the SalesPrice before this step, computed
                // before SalesPrice is overwritten: 10 on 250 adds 25.
                var relative = item.SalesPrice / 100 * markup.RelativeMarkup;

                item.SalesPrice = item.SalesPrice + markup.AbsoluteMarkup + relative;

                yield return item;
            }
        }
    }
}
