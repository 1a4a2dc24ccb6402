/*
 * Covers three admin paths. Shop settings are read from and saved to the ERP tables through
 * NavDebtorService and then seen in DebtorService's context. Pages are looked up by slug through
 * PageRepository, and site URLs and the build version come from the request URL and the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Pages.Reositories;
using CustomerShop.Domain.Infrastructure;
using CustomerShop.Domain.Model.Settings;
using Xunit;
using Version = CustomerShop.Domain.Areas.Versioning.Version;

namespace CustomerShop.Domain.Tests
{
    public class ShopAdminTests
    {
        public ShopAdminTests() { Db.Start(); }

        [Fact]
        public void Shop_settings_are_read_and_saved_in_the_erp_and_the_web_cache_touch_shows_them_to_the_shop()
        {
            // The ERP rows go through this named connection; the translation row linking D1705 to
            // customer 1705 goes through the default one.
            const string nav = "connection-navision";
            Db.Execute("insert into dbo.[EW$Debitor] (Nummer, [Customer Id], Navn, Adresse, Postnr, [By]) values ('D1705', 1705, 'Dæk & Co', 'Vejen 1', '5000', 'Odense')", null, nav);
            Db.Execute("insert into dbo.[EW$Customer Shop Setting] (CustomerNo, ShopActive, ShopName, ShopSubdomain, FreeShipping, MaxFreight, PriceIncludesVat) values ('D1705', 1, 'Dæk & Co', 'daekco', -1, 500, 1)", null, nav);
            Db.Execute("insert into dbo.[EW$Manufacturer] (Code, Description, ProductCategory, QualityRating) values ('M1705A', 'Alfa', 4, 2), ('M1705B', 'Beta', 4, 1)", null, nav);
            Db.Execute("insert into cs.DebtorTranslationTable (Id, DebtorNo, [Customer Id]) values (1705, 'D1705', 1705)");
            var service = new NavDebtorService();

            var setting = service.GetNavShopSetting("D1705", 1705);
            Assert.Equal("Dæk & Co", setting.ShopName);
            // FreeShipping stored as -1 is read back as null while MaxFreight 500 is read as
            // stored; an unknown debtor number yields no setting at all.
            Assert.Null(setting.FreeShipping);
            Assert.Equal(500m, setting.MaxFreight);
            Assert.Null(service.GetNavShopSetting("D1799", 1799));

            // Before each save only the fields that save covers are changed, and the context
            // checks below show all four changes kept.
            setting.ShopName = "Dæk og Fælge";
            service.SaveShopGeneralSetting(setting);
            setting.FreeShipping = 1000m;
            service.SaveShopShipmentSettings(setting);
            setting.HomeLink = "www.daekco.dk";
            service.SaveTechSettings(setting);
            setting.DefaultRelativeMarkup = 25m;
            service.SaveShopDefaultPriceMarkups(setting);
            // Both rows share Statistics, Quality and Dimension, so the second replaces the first
            // and a single row with 35 % remains.
            service.SavePriceSettingRow(new CustomerShopPriceSetting { Statistics = 4, Quality = 2, Dimension = 1, RelativeMarkup = 30m, AbsoluteMarkup = 50m }, "D1705");
            service.SavePriceSettingRow(new CustomerShopPriceSetting { Statistics = 4, Quality = 2, Dimension = 1, RelativeMarkup = 35m, AbsoluteMarkup = 50m }, "D1705");
            Assert.Equal(new[] { "Alfa", "Beta" }, service.GetManufacturers("D1705").Where(m => m.Code.StartsWith("M1705")).Select(m => m.Description));
            // Marking M1705A true makes it hidden and puts it on the context's manufacturer
            // blacklist.
            service.SaveManufacturers("D1705", 1705, new Dictionary<string, bool> { { "M1705A", true } });

            var price = service.GetShopPriceSetting("D1705").Single();
            Assert.Equal(35m, price.RelativeMarkup);
            Assert.True(service.GetManufacturers("D1705").Single(m => m.Code == "M1705A").Hidden);
            // A context built after the saves reflects them; the home link saved without a scheme
            // comes back with http.
            var context = DebtorService.Instance.Context(1705);
            Assert.Equal("Dæk og Fælge", context.ShopSetting.ShopName);
            Assert.Equal(25m, context.ShopSetting.DefaultRelativeMarkup);
            Assert.Equal(1000m, context.DebtorSetting.FreeShipping);
            Assert.Equal(new Uri("http://www.daekco.dk"), context.DebtorSetting.GetHomeLink());
            Assert.Equal(new[] { "M1705A" }, context.ManufacturerBlackList);
            Assert.Equal(35m, context.Profit.ProfitGroups.Single().RelativeMarkup);
        }

        [Fact]
        public void A_page_is_found_by_its_slug_among_pages_sharing_a_title()
        {
            // Customer 2001 gets two active pages with the same title, one with another title, an
            // inactive page and two identical pages sharing a third title.
            Db.Execute("insert into cs.DebtorPages ([Customer Id], Title, Body, SortIndex, IsActive) values (2001, 'Om os', '<p>Første</p>', 1, 1), (2001, 'Om os', '<p>Anden</p>', 2, 1), (2001, 'Kontakt', '<p>Ring</p>', 3, 1), (2001, 'Gammel', '<p>Væk</p>', 4, 0), (2001, 'Priser', '<p>Pris</p>', 0, 1), (2001, 'Priser', '<p>Pris</p>', 0, 1)", null, "WebData");
            using (var pages = new PageRepository())
            {
                // Slugs are the lower-cased, hyphenated titles; the inactive page is never found.
                Assert.Equal("<p>Anden</p>", pages.BySlug(2001, "om-os-2").Body);
                Assert.Equal("<p>Ring</p>", pages.BySlug(2001, "kontakt").Body);
                Assert.Null(pages.BySlug(2001, "om-os"));
                Assert.Null(pages.BySlug(2001, "gammel"));
                Assert.Equal("<p>Pris</p>", pages.BySlug(2001, "priser").Body);
            }
        }

        [Fact]
        public void Site_urls_come_from_the_request_url_and_the_version_from_the_assembly()
        {
            // The provider reads the request URL through a function; SiteRoot keeps scheme and
            // host with a trailing slash, APIRoot appends api/, and Current keeps the whole URL.
            var urls = new UrlProvider(() => new Uri("https://daekco.drabelix.dk/kurv/vis?id=7"));
            Assert.Equal("https://daekco.drabelix.dk/", urls.SiteRoot.ToString());
            Assert.Equal("https://daekco.drabelix.dk/api/", urls.APIRoot.ToString());
            Assert.Equal("https://daekco.drabelix.dk/kurv/vis?id=7", urls.Current.ToString());

            var assembly = typeof(Version).Assembly;
            var version = Version.Current;
            // Version.Current must match the assembly's major and build numbers, and its Date must
            // fall between an hour before the assembly file's last write and a minute after now.
            Assert.Equal(assembly.GetName().Version.Major, version.Major);
            Assert.Equal(assembly.GetName().Version.Build, version.Build);
            Assert.InRange(version.Date, System.IO.File.GetLastWriteTimeUtc(assembly.Location).AddHours(-1), DateTime.UtcNow.AddMinutes(1));
        }
    }
}
