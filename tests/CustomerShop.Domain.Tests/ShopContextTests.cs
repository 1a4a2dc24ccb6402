/*
 * Checks what DebtorService.Context builds for a customer id, and how the context is cached when
 * it is resolved by subdomain or by the customer set for a request. The Shop helper inserts an
 * active shop row with a default relative markup of 12.5 and drop shipment allowed, and each test
 * adds only the further rows it needs. The subdomain and request tests reset that static or
 * ambient state in finally blocks.
 */
using System.Linq;
using System.Reflection;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class ShopContextTests
    {
        public ShopContextTests()
        {
            Db.Start();
        }

        static void Shop(int customerId, string name, string subdomain)
        {
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name], [Shop Subdomain], [Default Relative Markup], [Allow Drop Shipment], [Address], [City], [ZipCode]) values (@customerId, 1, @name, @subdomain, 12.5, 1, 'Havnegade 4', 'Vejle', '7100')",
                new { customerId, name, subdomain });
        }

        [Fact]
        public void Context_combines_the_shop_its_debtor_settings_files_markup_groups_blacklist_and_addon_markups()
        {
            Shop(1001, "Dækhuset Vejle", "daekhuset-vejle");
            // Customer 1001 gets debtor settings, a debtor number, two ERP price rows, two
            // blacklist entries, an add-on markup and a logo file; the blacklist row for 1002 must
            // stay out of 1001's context.
            Db.Execute("insert into cs.DebtorSettings ([Customer Id], FreeShipping, HomeLink, Language, EnableRegistrationLookup) values (1001, 2500, 'daekhuset.dk', 'da-DK', 0)");
            Db.Execute("insert into cs.DebtorTranslationTable (Id, DebtorNo, [Customer Id]) values (1001, @no, 1001)", new { no = "D1001" });
            Db.Execute("insert into dbo.[EW$Customer Shop Price Setting] (CustomerNo, [Statistics], Quality, Dimension, Hide, RelativeMarkup, AbsoluteMarkup) values (@no, 4, 2, 1, 0, 10, 25), (@no, 1, 0, 0, 1, 0, 0)",
                new { no = "D1001" }, "connection-navision");
            Db.Execute("insert into cs.[Customer Shop Manufacturer Blacklist] ([Customer Id], [Manufacturer Code]) values (1001, 'NOKIAN'), (1001, 'PIRELLI'), (1002, 'MICHELIN')");
            Db.Execute("insert into cs.AddOnCustomerMarkup (CustomerId, ItemId, Available, AbsoluteMarkup, RelativeMarkup) values (1001, 9001, 1, 50, 0)");
            new DebtorFileRepository().UpdateFile(new DebtorFile { CustomerId = 1001, FileType = FileType.Logo, Format = FileFormat.Png, Data = new byte[] { 137, 80, 78, 71 } });

            var context = new DebtorService().Context(1001);

            Assert.Equal(1001, context.CustomerId);
            Assert.Equal("Dækhuset Vejle", context.ShopSetting.ShopName);
            Assert.Equal(12.5m, context.ShopSetting.DefaultRelativeMarkup);
            Assert.True(context.ShopSetting.AllowDropShipment);
            Assert.Equal(2500m, context.DebtorSetting.FreeShipping);
            Assert.False(context.DebtorSetting.EnableRegistrationLookup);
            // The home link is stored without a scheme; GetHomepageUrl is expected to add http and
            // a trailing slash.
            Assert.Equal("http://daekhuset.dk/", context.DebtorSetting.GetHomepageUrl().ToString());
            // LogoId is the id of the one stored file; no terms file was stored, so TermsId is
            // null.
            Assert.Equal(new DebtorFileRepository().GetFiles(1001).Single().Id, context.LogoId);
            Assert.Null(context.TermsId);

            // The row with Statistics 4, Quality 2 and Dimension 1 becomes the tire group with
            // sizes 17 to 19 and markups of 10 % and 25; the Statistics 1 row with Hide set
            // becomes a hidden rim group.
            var groups = context.Profit.ProfitGroups.ToList();
            Assert.Equal(2, groups.Count);
            var tires = groups.Single(g => g.ItemType == typeof(Tire));
            Assert.Equal(new[] { 17, 18, 19 }, tires.Sizes);
            Assert.Equal(10m, tires.RelativeMarkup);
            Assert.Equal(25m, tires.AbsoluteMarkup);
            Assert.True(groups.Single(g => g.ItemType == typeof(Rim)).IsHidden());

            Assert.Equal(new[] { "NOKIAN", "PIRELLI" }, context.ManufacturerBlackList.OrderBy(m => m));
            var markup = context.AddOnCustomerMarkups.Single();
            Assert.Equal(9001, markup.ItemId);
            Assert.True(markup.Available);
            Assert.Equal(50m, markup.AbsoluteMarkup);
        }

        [Fact]
        public void A_shop_without_debtor_rows_gets_the_default_debtor_setting_and_no_groups()
        {
            Shop(1002, "Fælgen", "faelgen");

            // With no DebtorSettings row the context still carries a debtor setting, made for 1002
            // with registration lookup on.
            var context = new DebtorService().Context(1002);

            Assert.Equal("Fælgen", context.ShopSetting.ShopName);
            Assert.Equal(1002, context.DebtorSetting.CustomerId);
            Assert.True(context.DebtorSetting.EnableRegistrationLookup);
            Assert.Empty(context.Profit.ProfitGroups);
            Assert.Equal("MICHELIN", context.ManufacturerBlackList.Single());
            Assert.Empty(context.AddOnCustomerMarkups);
            Assert.Null(context.LogoId);
            // An id with no shop row still yields a context, but its ShopSetting is null.
            Assert.Null(new DebtorService().Context(1099).ShopSetting);
        }

        [Fact]
        public void The_shop_subdomain_resolves_the_shop_and_caches_its_context()
        {
            Shop(1003, "Hjulmanden", "hjulmanden");
            // SetSubdomain is internal (the web shop's own call)
            var setSubdomain = typeof(DebtorService).GetMethod("SetSubdomain", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                setSubdomain.Invoke(null, new object[] { "hjulmanden" });
                Assert.Equal("Hjulmanden", DebtorService.Instance.Context().ShopSetting.ShopName);
                // After the rename, the parameterless Context still returns the old name, so the
                // subdomain-resolved context is cached, while Context(1003) reads the new name.
                Db.Execute("update cs.[Customer Shop Settings] set [Shop Name] = @name where [Customer Id] = 1003", new { name = "Hjulmanden Syd" });
                Assert.Equal(1003, DebtorService.Instance.Context().CustomerId);
                Assert.Equal("Hjulmanden", DebtorService.Instance.Context().ShopSetting.ShopName);
                Assert.Equal("Hjulmanden Syd", DebtorService.Instance.Context(1003).ShopSetting.ShopName);

                // An unknown subdomain resolves to no context at all, so Context() returns null.
                setSubdomain.Invoke(null, new object[] { "ukendt" });
                Assert.Null(DebtorService.Instance.Context());
            }
            finally
            {
                // Resetting the subdomain to null keeps later tests from resolving shops through
                // it.
                setSubdomain.Invoke(null, new object[] { null });
            }
        }
    
        [Fact]
        public void The_customer_set_for_the_request_is_cached_until_evicted()
        {
            Shop(1004, "Dækcentret", "daekcentret");
            // The host in this fake request matches no seeded subdomain, so the context below
            // comes only from SetCurrent.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://ukendt.example/", ""), new System.Web.HttpResponse(System.IO.TextWriter.Null));
            try
            {
                DebtorService.SetCurrent(1004);
                Assert.Equal("Dækcentret", DebtorService.Instance.Context().ShopSetting.ShopName);
                // The rename stays hidden until Evict(1004) drops the cached context; the next
                // Context call then reads the new name.
                Db.Execute("update cs.[Customer Shop Settings] set [Shop Name] = 'Dækcentret Nord' where [Customer Id] = 1004");
                Assert.Equal("Dækcentret", DebtorService.Instance.Context().ShopSetting.ShopName);
                DebtorService.Evict(1004);
                Assert.Equal("Dækcentret Nord", DebtorService.Instance.Context().ShopSetting.ShopName);
            }
            finally
            {
                // Clearing HttpContext.Current keeps the fake request out of other tests.
                System.Web.HttpContext.Current = null;
            }
        }
}
}
