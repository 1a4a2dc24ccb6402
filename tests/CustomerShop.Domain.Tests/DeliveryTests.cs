/*
 * Covers the countries a shop can deliver to, whether a zip code is reached by bridge, the shop's
 * own delivery address and how a workshop shipment maps onto an order. Country options are read
 * from cs.DebtorCountryOption, and EnsureDebtorsSettings adds the missing ones. The delivery
 * address list is first filled from the shop settings, then registered with SetupManager before an
 * order is mapped.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Services;
using CustomerShop.Domain.Areas.Basket.ViewModel;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Delivery.Model;
using CustomerShop.Domain.Areas.Delivery.Services;
using CustomerShop.Domain.Areas.Setup;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Utilities;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class DeliveryTests
    {
        public DeliveryTests() { Db.Start(); }

        [Fact]
        public async Task The_shop_delivers_to_its_selectable_countries_and_missing_options_are_saved()
        {
            // Codes are stored lower-case and read back upper-case. 'gl' is not selectable, so it
            // is left out of the available list and asking for it directly returns null.
            Db.Execute("insert into cs.DebtorCountryOption (CustomerId, TwoLetterISORegionName, IsDefault, IsSelectable) values (1501, 'se', 1, 1), (1501, 'no', 0, 1), (1501, 'gl', 0, 0)");
            var shop = new CountryService(1501);
            Assert.Equal(new[] { "SE", "NO" }, (await shop.GetAvailable()).Select(c => c.RegionInfo.TwoLetterISORegionName));
            // The default is SE, which must carry the inside-EU VAT group.
            Assert.Equal(CustomerVATGroupCode.InsideEU, (await shop.GetDefault()).VATGroupCode);
            Assert.Equal("Sverige", shop.GetDefaultSync().RegionInfo.NativeName);
            Assert.Null(await shop.GetAvailable("gl"));
            // This runs on a shop that already has options, so the existing SE default must stay
            // as it is.
            await shop.EnsureDebtorsSettings();
            Assert.Equal("SE", shop.GetDefaultSync().RegionInfo.TwoLetterISORegionName);

            var fresh = new CountryService(1502);
            // A customer with no option rows falls back to DK.
            Assert.Equal("DK", fresh.GetDefaultSync().RegionInfo.TwoLetterISORegionName);
            await fresh.EnsureDebtorsSettings();
            // The second call must add nothing: the update below counts exactly four rows for
            // 1502, one per country.
            await fresh.EnsureDebtorsSettings();
            // The update also makes all four selectable, so the available list then names every
            // country the ensure step created.
            Assert.Equal(4, Db.Execute("update cs.DebtorCountryOption set IsSelectable = 1 where CustomerId = 1502"));
            Assert.Equal(new[] { "DK", "GL", "NO", "SE" }, (await fresh.GetAvailable()).Select(c => c.RegionInfo.TwoLetterISORegionName).OrderBy(c => c));
            Assert.Equal("DK", (await fresh.GetDefault()).RegionInfo.TwoLetterISORegionName);
        }

        [Fact]
        public void Islands_are_not_reached_by_bridge_and_delivery_addresses_start_with_the_shops_own()
        {
            var zipcodes = new ZipcodeService();
            // Island 5960 is not bridged but 5000 is. The country code is matched regardless of
            // case, and a blank zip code throws rather than returning false.
            Assert.False(zipcodes.IsConnectedByBridge("5960", "DK"));
            Assert.True(zipcodes.IsConnectedByBridge("5000", "dk"));
            Assert.Throws<ArgumentNullException>(() => zipcodes.IsConnectedByBridge(" ", "dk"));

            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name], [Address], [City], [ZipCode]) values (1503, 1, 'Fælgen', 'Havnen 2', 'Marstal', '5960')");
            var context = DebtorService.Instance.Context(1503);
            var addresses = new DeliveryAddresses();
            // An unknown id yields an entry whose Name is null, not a null entry.
            Assert.Null(addresses[Guid.NewGuid()].Name);
            // The first call fills the list from the shop settings and returns true; the second
            // finds it filled and returns false.
            Assert.True(addresses.EnsureInitialized(context));
            Assert.False(addresses.EnsureInitialized(context));
            var own = addresses.Addresses.Single();
            // The own address's id is the customer id's HashGuid, so it is the same on every run.
            Assert.Equal(1503.HashGuid(), own.Item1);
            Assert.Equal(new[] { "Fælgen", "Havnen 2", "Marstal", "5960" }, new[] { own.Item2.Name, own.Item2.Address1, own.Item2.City, own.Item2.Zipcode });

            // A workshop shipment to the saved address takes that address, not the typed one.
            new SetupManager().Set(addresses, 1503);
            var order = new Order(Guid.NewGuid(), 1503);
            new DeliveryUI { Shipment = ShipmentType.Workshop, DeliveryAddressId = own.Item1, DeliveryAddress = "Skrevet 9" }.MapToOrder(order);
            Assert.True(order.ShipToDealer);
            Assert.Equal("Havnen 2", order.DeliveryAddress);
        }
    }
}
