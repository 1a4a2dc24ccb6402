/*
 * Checks item pricing, stock, delivery dates, fee lines, tire and rim searches, typed item lookups
 * and add-on service prices against one shop's seeded catalogue. The constructor runs before every
 * test and calls Seed only for the first instance, guarded by the static seeded flag. It then
 * loads the shop's context and installs it with DebtorService.SetMocked, and Dispose clears that
 * mock after each test. Some tests change settings on the context, always after the assertions
 * that need the seeded values.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.AddonServices.Queries;
using CustomerShop.Domain.Areas.AddonServices.Repositories;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Extensions;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Areas.Upsale.Repositories;
using CustomerShop.Domain.Areas.Upsale.Repositories.Queries;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Repositories.Filters;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    /// <summary>Jobs 6, 7, 8, 9 and 13 on one shop's catalogue rows.</summary>
    public class ProductTests : IDisposable
    {
        /// <summary>
        /// Shop is the customer id every seeded row belongs to; RimCar is the car id that links the
        /// rims in inventory.CarItemCombinations.
        /// </summary>
        const int Shop = 71100, RimCar = 71150;
        /// <summary>
        /// Static so that it outlives the per-test instances xUnit creates; it is set only after
        /// Seed returns.
        /// </summary>
        static bool seeded;
        // A Thursday: one day of initial delivery and the shop's two extra days end on a Sunday.
        static readonly DateTime Ship = Enumerable.Range(7, 7).Select(d => DateTime.UtcNow.Date.AddDays(d)).First(d => d.DayOfWeek == DayOfWeek.Thursday);
        readonly DebtorContext context;

        public ProductTests()
        {
            Db.Start();
            if (!seeded)
            {
                Seed();
                seeded = true;
            }
            context = DebtorService.Instance.Context(Shop);
            DebtorService.SetMocked(context);
        }

        public void Dispose() => DebtorService.SetMocked(null);

        /// <summary>
        /// Seeds a shop with VAT-inclusive prices and 2 extra delivery days, freight of 50 per unit
        /// capped at 150, a private address fee of 20, the debtor number that links the ERP price
        /// rows, and one blacklisted maker.
        /// </summary>
        static void Seed()
        {
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Name], [PricesIncludeVAT], [Extra Delivery Time]) values (@Shop, 'Produktshop', 1, 2)", new { Shop });
            Db.Execute(@"insert into cs.DebtorSettings ([Customer Id], PricePerUnit, MaxFreight, FreeShipping, PrivateAddressFee, EnableMountOnCar)
                         values (@Shop, 50, 150, 10000, 20, 1)", new { Shop });
            Db.Execute("insert into cs.DebtorTranslationTable (Id, DebtorNo, [Customer Id]) values (@Shop, 'D71100', @Shop)", new { Shop });
            Db.Execute("insert into cs.[Customer Shop Manufacturer Blacklist] ([Customer Id], [Manufacturer Code]) values (@Shop, 'Badco')", new { Shop });
            // Tires of 1-16" in the fashion segment: +10 % and +25; rims of 17-19" are hidden.
            Db.Execute(@"insert into dbo.[EW$Customer Shop Price Setting] (CustomerNo, [Statistics], Quality, Dimension, Hide, RelativeMarkup, AbsoluteMarkup)
                         values (@No, @Statistics, 1, @Dimension, @Hide, @Rel, @Abs)",
                new[] { new { No = "D71100", Statistics = 4, Dimension = 0, Hide = 0, Rel = 10m, Abs = 25m },
                        new { No = "D71100", Statistics = 1, Dimension = 1, Hide = 1, Rel = 0m, Abs = 0m } }, "connection-navision");

            // 711001 is the only 207/55-16 tire that has a price and an allowed maker, with stock
            // 6, remnant set and Ship as next shipping date; 711002 has the blacklisted maker and
            // 711004 no price row.
            Item(711001, 4, "ZQX Grip 207/55-16", "Goodtyre", "Grip", 200, size: "207/55-16", season: 2, stock: 6, remnant: 1, ship: Ship);
            Item(711002, 4, "ZQX Bad 207/55-16", "Badco", "Grip2", 150, size: "207/55-16");
            Item(711003, 4, "Sun 227/45-17", "Goodtyre", "Sun", 300, size: "227/45-17", season: 1, image: "img-t", flagged: 1);
            Item(711004, 4, "Grip 207/55-16", "Goodtyre", "Grip", null, size: "207/55-16", season: 2);
            // All seven rims belong to RimCar: 711015 has the blacklisted maker, 711013 another
            // design, 711017 float fixing, and 711011 and 711012 share a flagged image.
            Item(711011, 1, "ZQX Spoke 7.5Jx17", "Rimco", "Spoke", 500, rimSize: 17, retail: 600, image: "img-a", flagged: 1);
            Item(711012, 1, "Spoke 8Jx18", "Rimco", "Spoke", 550, rimSize: 18, retail: 650, image: "img-a", flagged: 1);
            Item(711013, 1, "Other 7Jx17", "Rimco", "Other", 400, rimSize: 17, retail: 450, image: "img-b");
            Item(711014, 2, "ZQX Steel 6Jx16", "Rimco", "Spoke", 200, rimSize: 16, retail: 250);
            Item(711015, 1, "Bad 7Jx17", "Badco", "Spoke", 300, rimSize: 17, retail: 300);
            Item(711016, 1, "Spoke 7Jx17", "Rimco", "Spoke", 450, rimSize: 17, retail: 550, stock: 2);
            Item(711017, 1, "Float 7Jx17", "Rimco", "Spoke", 100, rimSize: 17, retail: 100);
            // 224684 gets no customer price row, only a sales price of 400, which its add-on
            // markup row below builds on.
            Item(711021, 6, "ZQX Valve", "Valveco", null, 50);
            Item(711022, 8, "Mounting", "Shop", null, 100);
            Item(224684, 5, "TPMS", "Sensorco", null, null, sales: 400);
            // Each size gets a rolling circumference window of ±40: 1900, 1910 and 1990 give
            // 1860–1940, 1870–1950 and 1950–2030.
            Db.Execute(@"insert into cs.TyreSizes ([Størrelse], Dækbredde, Dækprofil, Diameter, Diameter2, RulleOmkreds, MinAfvigelse, MaxAfvigelse, Bredde, BreddeMin, BreddeMax, LIStd, LIXL)
                         values (@Size, @Width, @Profile, 'R16', 16, @Round, @Round - 40, @Round + 40, 7, 6, 7.5, '91', '94')",
                new[] { new { Size = "207/55-16", Width = "207", Profile = "55", Round = 1900 }, new { Size = "215/50-16", Width = "215", Profile = "50", Round = 1910 },
                        new { Size = "185/60-16", Width = "185", Profile = "60", Round = 1990 } });
            Db.Execute("insert into cs.Cars (CarId, Brand, Series, Model, Edition, PCD) values (@RimCar, 'Rimcar', 'A', 'A', 'Base', '5 x 112')", new { RimCar });
            // Only 711017 is marked as float fixing, which ByCarAndDesign is expected to exclude.
            Db.Execute("insert into inventory.CarItemCombinations (CarId, ItemId, IsFloatFixing) values (@RimCar, @ItemId, @Float)",
                new[] { 711011, 711012, 711013, 711014, 711015, 711016, 711017 }.Select(id => new { RimCar, ItemId = id, Float = id == 711017 }));
            // 224684 is unavailable with +10 % and +30, 8002000 is available with +5 and 8001005
            // is unavailable; Job13 counts and prices add-on services against these rows.
            Db.Execute("insert into cs.AddOnCustomerMarkup (CustomerId, ItemId, Available, AbsoluteMarkup, RelativeMarkup) values (@Shop, @ItemId, @Available, @Abs, @Rel)",
                new[] { new { Shop, ItemId = 224684, Available = false, Abs = 30m, Rel = 10m },
                        new { Shop, ItemId = 8002000, Available = true, Abs = 5m, Rel = 0m },
                        new { Shop, ItemId = 8001005, Available = false, Abs = 0m, Rel = 0m } });
        }

        /// <summary>
        /// Writes one cs.items row, using the maker as both manufacturer and manufacturer id and
        /// market segment 2, plus a shop price row only when price has a value, so items without
        /// one have no customer price.
        /// </summary>
        static void Item(int id, int type, string text, string maker, string design, double? price, string size = null, int? season = null, int? rimSize = null,
            decimal stock = 4, byte remnant = 0, string image = null, byte flagged = 0, DateTime? ship = null, decimal retail = 0, decimal sales = 0)
        {
            Db.Execute(@"insert into cs.items (ItemId, ItemType, Text1, Manufacturer, ManufacturerId, DesignDescription, MarketSegment, TyreSize, TyreSeason, RimSize,
                             QtyOnStock, IsRemnant, ImagePathLarge, IsBestseller, NextShippingDate, RetailPrice, SalesPrice)
                         values (@id, @type, @text, @maker, @maker, @design, 2, @size, @season, @rimSize, @stock, @remnant, @image, @flagged, @ship, @retail, @sales)",
                new { id, type, text, maker, design, size, season, rimSize, stock, remnant, image, flagged, ship, retail, sales });
            if (price.HasValue)
                Db.Execute("insert into [price].ItemPrices (CustomerId, ItemId, CustomerPrice) values (@Shop, @id, @price)", new { Shop, id, price });
        }

        [Fact]
        public void Job6_item_prices_stock_and_fee_lines_follow_the_shop()
        {
            var repository = new ItemRepository();
            var tire = (Tire)repository.Item(context, 711001);

            // Tire 711001 costs 200 and the tire price row adds 10 % and 25: 200 × 1.10 + 25 =
            // 245.
            Assert.Equal(245m, tire.RetailPriceWithoutVAT(context.ShopSetting));
            // With prices including VAT, 245 × 1.25 = 306.25; the call is made while the
            // CustomerService scope opened by the using is still open.
            using (CustomerService.Initialize(() => "products-job6", () => new Order(Guid.NewGuid(), Shop)))
                Assert.Equal(306.25m, tire.RetailPriceWithVAT(context.ShopSetting));
            // Rim 711011 has size 17, which the hidden price row covers, so its retail price is
            // expected to be 0.
            Assert.Equal(0m, repository.Item(context, 711011).RetailPriceWithoutVAT(context.ShopSetting));
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 6 }, tire.OrderQuantiyOptions);
            Assert.Equal(2, tire.StockRate);
            Assert.Equal(2, repository.Item(context, 711016).AdvancedStockRate);
            Assert.Null(repository.Service(context, new Rim { RimSize = 17 }));
            // Ship is a Thursday and the expected date is four days later, the Monday after the
            // Sunday that the delivery days reach.
            Assert.Equal(Ship.AddDays(4), tire.CalculateExpectedDelivery(context.ShopSetting));

            // Four tires at 50 capped at 150, plus the private address fee: 170 with VAT, 136 without.
            var order = new Order(Guid.NewGuid(), Shop) { AddressType = AddressType.Private }
                .Add(context, tire, 4, 0)
                .Add(context, FixedItemRepository.Ids(new[] { 9000000 }).Single(), 1, 0)
                .Add(context, new PaymentFee { RetailPrice = 20m }, 1, 0);
            // Runs after all three lines are in the order, so the fee line is priced against the
            // four tires already added.
            order.UpdateDynamicPrices(repository, context);
            Assert.Equal(new[] { 245m, 136m, 20m }, order.Select(l => l.UnitPrice));

            // Done last so that the earlier assertions see the seeded setting; with prices
            // excluding VAT, RetailPriceWithVAT is expected to return the net 245.
            context.ShopSetting.PricesIncludeVAT = false;
            Assert.Equal(245m, tire.RetailPriceWithVAT(context.ShopSetting));
        }

        [Fact]
        public void Job7_tire_search_returns_the_shops_priced_tires_without_blacklisted_makers()
        {
            var tires = new TireRepository();

            // The size matches 711001, 711002 and 711004, but only 711001 is expected;
            // CustomerPrice is the raw 200, before any markup.
            var bySize = tires.BySize(context.ShopSetting, Shop, 207, 55, 16).ToList();
            Assert.Equal(new[] { 711001 }, bySize.Select(t => t.ItemId));
            Assert.Equal(200f, bySize[0].CustomerPrice);
            Assert.Equal(new[] { 711001 }, tires.ByCar(context.ShopSetting, Shop, new Car { OriginalTyreSize = "207/55-16" }).Select(t => t.ItemId));

            var makers = tires.Manufacturers(Shop).Select(m => m.Name).ToList();
            Assert.Contains("Goodtyre", makers);
            Assert.DoesNotContain("Badco", makers);
            // 711001 and 711004 both have the Grip design, yet Winter lists it once, so each
            // season's designs are expected to be distinct.
            var designs = tires.Designs("Goodtyre");
            Assert.Equal(new[] { "Grip" }, designs[SeasonType.Winter]);
            Assert.Equal(new[] { "Sun" }, designs[SeasonType.Summer]);

            var sizes = new[] { "207/55-16", "227/45-17" };
            Assert.Equal(new[] { 3, 1 }, sizes.Select(s => tires.StockBySize(Shop, sizes).Single(p => p.Key == s).Value));
            var bySizes = tires.BySizes(Shop, sizes);
            Assert.Equal(new[] { 711001 }, bySizes["207/55-16"].Select(t => t.ItemId));
            Assert.Equal(new[] { 711003 }, bySizes["227/45-17"].Select(t => t.ItemId));
            // 207/55-16 has circumference 1900; 215/50-16 at 1910 lies within 40 of it and
            // 185/60-16 at 1990 does not, so two sizes come back, the queried one included.
            Assert.Equal(new[] { "207/55-16", "215/50-16" }, new TireSpecificationRepository().Alternatives("207/55-16").Select(t => t.Størrelse));
            Assert.Equal(new[] { "207/55-16", "215/50-16" }, new TireSpecificationRepository().Alternatives("207/55-16", recommendedSizes: new[] { "199/99-16" }).Select(t => t.Størrelse));
        }

        [Fact]
        public void Job8_rims_for_a_car_and_design_keep_one_cheapest_rim_per_size()
        {
            // The design is passed in lower case while the seeded design is Spoke, so the match is
            // expected to ignore case.
            var rims = new RimRepository().ByCarAndDesign("spoke", RimCar, Shop).ToList();

            // Neither the blacklisted maker, the float fixing nor the other design.
            Assert.Equal(new[] { 18, 17, 17, 16 }, rims.Select(r => r.RimSize));
            // 711011, 711012 and 711016 are Spoke rims and 711014 is the steel rim; rims[3] is the
            // 16-inch one, last because sizes come back largest first.
            Assert.Equal(new[] { 711011, 711012, 711014, 711016 }, rims.Select(r => r.ItemId).OrderBy(i => i));
            Assert.IsType<SteelRim>(rims[3]);
            // The design list is not narrowed to one design, so Other appears beside Spoke.
            Assert.Equal(new[] { "Other", "Spoke" }, new ItemRepository().Query(new RimDesignsByCarsQuery(new[] { RimCar }, Shop)));

            // Size 17 has 711011 at 500 and 711016 at 450; the filter keeps 711016, and the
            // expected QuantityInStock of 6 equals both rims' stock, 4 + 2.
            var onePerSize = new OneDesignPerSizeFilter().Filter(rims).ToList();
            Assert.Equal(new[] { 711012, 711016, 711014 }, onePerSize.Select(r => r.ItemId));
            Assert.Equal(6m, onePerSize[1].QuantityInStock);

            var makers = new RimRepository().Manufacturers(Shop).Select(m => m.Name).ToList();
            Assert.Contains("Rimco", makers);
            Assert.DoesNotContain("Badco", makers);
        }

        [Fact]
        public void Job9_item_lookups_return_each_kind_as_its_own_type()
        {
            var repository = new ItemRepository();

            var byIds = repository.Query(new ItemsByIdsQuery(Shop, new[] { 711011, 711014, 711001, 711021, 711022, 9000000, 8002000, 9100000, 711002 }));
            Assert.Equal(new[] { typeof(Rim), typeof(SteelRim), typeof(Tire), typeof(UpsaleItem), typeof(Service), typeof(DeliveryFee), typeof(AddonServiceItem), typeof(ItemGroup), typeof(PaymentFee) },
                byIds.Select(i => i.GetType()));

            // The ZQX text also matches 711002 and 711021, and both are expected to be left out;
            // 711002 has the blacklisted maker.
            var byText = repository.Query(new ItemsByTextQuery(Shop, "ZQX"));
            Assert.Equal(new[] { 711011, 711014, 711001 }, byText.Select(i => i.ItemId));
            Assert.Equal(new[] { typeof(Rim), typeof(SteelRim), typeof(Tire) }, byText.Select(i => i.GetType()));

            // One rim per image, the newest; the remnant tire is not featured.
            Assert.Equal(new[] { 711012 }, repository.Query(new FeaturedRimsQuery(Shop)).Select(i => i.ItemId));
            Assert.Equal(new[] { 711003 }, repository.Query(new FeaturedTiresQuery(Shop)).Select(i => i.ItemId));
        }

        [Fact]
        public void Job13_addon_services_carry_the_debtors_markups_and_settings()
        {
            // 224684's sales price of 400 with +10 % and +30 gives 400 × 1.10 + 30 = 470.
            var all = AddonServicesRepository.Items(false).ToList();
            Assert.Equal(22, all.Count);
            Assert.Equal(470m, all.Single(i => i.ItemId == 224684).SalesPrice);
            Assert.Equal(5m, all.Single(i => i.ItemId == 8002000).SalesPrice);
            Assert.Equal(62.5m, all.Single(i => i.ItemId == 8001001).SalesPrice);
            // Counted, then read: the markup is added once.
            var priced = new ItemRepository().Query(new AddOnServicesQuery(context, false));
            Assert.Equal(22, priced.Count());
            Assert.Equal(470m, priced.Single(i => i.ItemId == 224684).SalesPrice);

            // The two rows marked unavailable, 224684 and 8001005, drop out, taking 22 down to 20.
            var available = AddonServicesRepository.Items(true).Select(i => i.ItemId).ToList();
            Assert.Equal(20, available.Count);
            Assert.DoesNotContain(224684, available);
            Assert.DoesNotContain(8001005, available);

            // Turning mounting on car off is expected to leave only 224684; this comes after the
            // counts so that they see the seeded setting.
            context.DebtorSetting.EnableMountOnCar = false;
            Assert.Equal(new[] { 224684 }, AddonServicesRepository.Items(false).Select(i => i.ItemId));

            // Only 711021 is expected as an upsale item, at its seeded price of 50.
            var upsale = new UpsaleRepository().Query(new UpsaleItemsQuery(Shop)).ToList();
            Assert.Equal(new[] { 711021 }, upsale.Select(i => i.ItemId));
            Assert.Equal(50f, upsale[0].CustomerPrice);
        }
    }
}
