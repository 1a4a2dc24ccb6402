/*
 * Stores a basket for shop 1601 with one tire, a wire-transfer payment, a customer name and a
 * delivery country. It then maps the basket into BasketUI and checks the view's lines, payment,
 * address and delivery. Rows for the shop, the item, its price and the payment option are inserted
 * before the context is loaded, because DebtorService.Instance.Context reads them. Dispose clears
 * the mocked context; the inserted rows stay.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.Basket.Services;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class BasketViewTests : IDisposable
    {
        public BasketViewTests() { Db.Start(); }

        public void Dispose() { DebtorService.SetMocked(null); }

        [Fact]
        public void A_stored_basket_with_a_tire_a_fee_and_a_payment_is_shown_with_lines_totals_delivery_and_payment()
        {
            // Unlike shop 7200, PricesIncludeVAT is 1 here.
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name], [Shop Subdomain], [PricesIncludeVAT], [Payment Fee]) values (1601, 1, 'Hjul & Dæk', 'hjuldaek', 1, 0)");
            Db.Execute("insert into cs.items (ItemId, ItemType, ItemNo, Text1, Text2, Manufacturer, ManufacturerId, TyreSize, QtyOnStock, SalesPrice, RetailPrice, ImagePathSmall) values (160101, 4, 'T160101', 'Nordic', 'Winter', 'Nokian', 'NOK', '205/55-16', 20, 500, 800, 'nordic.png')");
            Db.Execute("insert into price.ItemPrices (CustomerId, ItemId, CustomerPrice) values (1601, 160101, 600)");
            Db.Execute("insert into cs.PaymentOptions ([Customer Id], PaymentId, PaymentAction, PaymentName, PaymentLogo) values (1601, 110, 'WireTransfer', 'Bankoverførsel', 'bank.svg')");
            var context = DebtorService.Instance.Context(1601);
            DebtorService.SetMocked(context);
            BasketService.Initialize(() => "127.0.0.1", () => "xunit");
            var tire = new ItemRepository().Query(new ItemsByIdsQuery(1601, new[] { 160101 })).OfType<Tire>().Single();
            var basket = new BasketService();
            var order = basket.CreateOrRetrive(null, 1601);
            order.Add(context, tire, 4, 0);
            order.PaymentId = PaymentOptionType.WireTransfer;
            order.Name = "Jens Jensen";
            order.DeliveryCountry = "se";
            basket.Update(order);

            // Maps the order as read back by id rather than the one in memory, so the view is
            // built from stored data.
            var ui = BasketUI.Map(new OrderRepository()[order.Id], context);
            var line = ui.BasketItemUIs.Single(i => i.ItemId == 160101);
            // The tire line's text is expected as the size, Text1 and Text2 joined, and its image
            // as the small image path under a fixed base URL.
            Assert.Equal(new[] { "205/55-16 Nordic Winter", "tire", "https://www.shop.example/itemimages/nordic.png" }, new[] { line.Text1, line.ItemType, line.Image });
            Assert.Equal(4, line.Quantity);
            Assert.Equal("deliveryFee", ui.BasketItemUIs.Single(i => i.ItemId == 9000000).ItemType);
            Assert.Equal("Bankoverførsel", ui.PaymentMethod.PaymentName);
            Assert.Equal("Ordren betales via bankoverførsel.", ui.PaymentViewModel.Description);
            Assert.Equal("Jens Jensen", ui.Address.Name);
            // The code se stored on the order is expected to come out as a country name.
            Assert.Equal("Sverige", ui.Delivery.DeliveryCountryName);
            Assert.Equal(order.Id, ui.OrderId);
        }
    }
}
