/*
 * Exercises the basket, its validation and a card payment for shop 7200. The shop's settings,
 * items, prices and payment option are inserted at most once per process, through the Lazy Seeded.
 * Each constructor starts the database, installs the shop's context as the mocked debtor context
 * and initializes BasketService with two fixed string callbacks. Dispose clears the mock.
 * BasketWith builds and saves a basket that the validation and payment tests start from. The
 * assertions check prices, the lines for items 9000000 and 9000010, and that what reads back from
 * storage matches what was saved.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Model.OrderEvents;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.Basket.Services;
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Areas.Payment.Queries;
using CustomerShop.Domain.Areas.Payment.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Repositories;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    /// <summary>Jobs 2, 4 and 14 on shop 7200: a tire shop charging 25 freight a tire, card fee 25.00.</summary>
    public class BasketTests : IDisposable
    {
        private const int CustomerId = 7200;
        /// <summary>
        /// xunit builds a new instance for every test, so the Lazy keeps these inserts from running
        /// more than once.
        /// </summary>
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Name], [PricesIncludeVAT], [Payment Fee], [Card Payment Gateway], [Card Payment Shop ID]) values (@CustomerId, 'Dækshop', 0, 0, 1, 'shop7200')", new { CustomerId });
            // PricePerUnit 25 is the freight per tire behind the first test's 4 x 25 = 100.
            Db.Execute("insert into cs.DebtorSettings ([Customer Id], PricePerUnit) values (@CustomerId, 25)", new { CustomerId });
            // Four tires at price 500: 720001 has ample stock; 720002 is a remnant with 2 on
            // stock, and the validation test asks for 3; 720003 and 720004 are deleted by the
            // validation test.
            foreach (var item in new[] { new { ItemId = 720001, QtyOnStock = 40, IsRemnant = 0 }, new { ItemId = 720002, QtyOnStock = 2, IsRemnant = 1 }, new { ItemId = 720003, QtyOnStock = 9, IsRemnant = 0 }, new { ItemId = 720004, QtyOnStock = 9, IsRemnant = 0 } })
            {
                Db.Execute("insert into cs.items (ItemId, ItemType, Text1, ManufacturerId, QtyOnStock, IsRemnant) values (@ItemId, 4, 'Sommerdæk', 'MI', @QtyOnStock, @IsRemnant)", item);
                Db.Execute("insert into price.ItemPrices (CustomerId, ItemId, CustomerPrice) values (@CustomerId, @ItemId, 500)", new { CustomerId, item.ItemId });
            }
            // FeeAbsolute 2500 is in hundredths: the payment test expects it added to the amount
            // in hundredths, and a fee line of 20.00 without VAT.
            Db.Execute("insert into cs.PaymentOptions ([Customer Id], PaymentId, PaymentAction, PaymentName, PaymentLogo, FeeAbsolute) values (@CustomerId, 1, 'CardPayment', 'Dankort', 'dk.png', 2500)", new { CustomerId });
            // Ties card code DK to payment 1, which the payment test expects as RequestCardType.
            Db.Execute("insert into cs.CardTypes (CardCode, PaymentId) values ('DK', 1)");
            return true;
        });

        public BasketTests()
        {
            Db.Start();
            // Reading Value runs the seeding on first construction, so an insert that throws fails
            // the test here.
            Assert.True(Seeded.Value);
            // The shop's context, loaded from the databases, stands for the one a web request resolves
            // (setting HttpContext.Current under Mono breaks ConfigurationManager).
            DebtorService.SetMocked(DebtorService.Instance.Context(CustomerId));
            BasketService.Initialize(() => "10.0.0.1", () => "xunit");
        }

        /// <summary>
        /// Clears the mocked context so it does not carry into test classes that set their own.
        /// </summary>
        public void Dispose() => DebtorService.SetMocked(null);

        /// <summary>
        /// Creates a new basket (null id), adds each (item id, quantity) pair from one query over
        /// all the ids, and saves it. Single throws if an id has no item row, so every id must be
        /// seeded.
        /// </summary>
        private static Order BasketWith(params Tuple<int, int>[] itemsAndQuantities)
        {
            var service = new BasketService();
            var order = service.CreateOrRetrive(null, CustomerId);
            var context = DebtorService.Instance.Context();
            var items = new ItemRepository().Query(new ItemsByIdsQuery(CustomerId, itemsAndQuantities.Select(i => i.Item1)));
            foreach (var i in itemsAndQuantities)
                order.Add(context, items.Single(item => item.ItemId == i.Item1), i.Item2, 0);
            service.Update(order);
            return order;
        }

        [Fact]
        public void A_basket_gets_its_fixed_items_is_repriced_from_the_items_and_reads_back_the_same()
        {
            var service = new BasketService();
            var basket = service.CreateOrRetrive(null, CustomerId);
            // A new basket already holds one line, item 9000000, which later asserts read as the
            // freight line.
            Assert.Equal(9000000, Assert.Single(basket).ItemId);

            basket.Add(DebtorService.Instance.Context(), new ItemRepository().Query(new ItemsByIdsQuery(CustomerId, new[] { 720001 })).OfType<Tire>().Single(), 4, 0);
            // The price changes after the tire is added, so the 600 asserted below shows that
            // Update reprices from the item prices instead of keeping the price from Add.
            Db.Execute("update price.ItemPrices set CustomerPrice = 600 where CustomerId = @CustomerId and ItemId = 720001", new { CustomerId });
            service.Update(basket);

            Assert.Equal(600m, basket.Single(l => l.ItemId == 720001).UnitPrice);
            // Freight 4 x 25 = 100 with VAT, 80 without.
            Assert.Equal(80m, basket.Single(l => l.ItemId == 9000000).UnitPrice);

            // Reading back by id must give a separate object with the same lines, totals, item
            // type and events.
            var stored = service.CreateOrRetrive(basket.Id, CustomerId);
            Assert.NotSame(basket, stored);
            Assert.Equal(OrderStatus.Basket, stored.Status);
            // Lines are compared as one string, ordered by item id, so a difference in any id,
            // quantity or amount shows in the failure message.
            Func<Order, object> lines = o => string.Join(";", o.DecendingOrderLines.OrderBy(l => l.ItemId).Select(l => $"{l.Id} {l.ItemId} {l.Quantity} {l.UnitPrice:0.00} {l.LineTotalInclVAT:0.00}"));
            Assert.Equal(lines(basket), lines(stored));
            Assert.Equal(basket.TotalInclVat, stored.TotalInclVat);
            Assert.IsType<Tire>(stored.Single(l => l.ItemId == 720001).Item);
            Assert.Equal(basket.EventsJson, stored.EventsJson);
        }

        [Fact]
        public void Validation_removes_every_line_whose_item_is_gone_and_flags_remnants_beyond_stock()
        {
            // Asks for 3 of remnant 720002 with only 2 on stock, then deletes 720003 and 720004 so
            // their lines lose their items.
            var order = BasketWith(Tuple.Create(720002, 3), Tuple.Create(720003, 1), Tuple.Create(720004, 2));
            Db.Execute("delete from cs.items where ItemId in (720003, 720004)");

            var validator = new BasketValidator(logWarnings: false);
            // ValidateNew is expected to return a different order in which each line with a
            // deleted item has quantity 0 and one OrderLineRemovedEvent. Cast throws if any other
            // kind of event is present.
            var stored = validator.ValidateNew(DebtorService.Instance.Context(), order);

            Assert.NotSame(order, stored);
            Assert.Equal(0, stored.Single(l => l.ItemId == 720003).Quantity);
            Assert.Equal(0, stored.Single(l => l.ItemId == 720004).Quantity);
            Assert.Equal(new[] { 720003, 720004 }, stored.Events.Cast<OrderLineRemovedEvent>().Select(e => e.ItemId).OrderBy(i => i));

            var items = new ItemRepository().Query(new ItemsByIdsQuery(CustomerId, new[] { 720002 }));
            // Validate over the one remaining item fails with a single error, keyed by the remnant
            // line's id: 3 are wanted against 2 on stock.
            Assert.False(validator.Validate(stored, items, out var errors));
            Assert.Equal(stored.Single(l => l.ItemId == 720002).Id, Assert.Single(errors).Item1);
        }

        [Fact]
        public void A_card_payment_is_started_rejected_and_accepted_with_its_fee_line()
        {
            var order = BasketWith(Tuple.Create(720001, 2));
            // LatestPaymentByNumericOrderIdQuery finds the accepted payment by this number.
            order.NumericOrderId = 7200001;
            var context = DebtorService.Instance.Context();
            var payments = new PaymentService();
            payments.SelectPaymentMethod(order, context, PaymentOptionType.DankortVisaDankort);

            var payment = payments.Initialize(order, context);
            // The amount is in hundredths: the basket total times 100, cast to int, plus the 2500
            // fee.
            Assert.Equal((int)(order.TotalInclVat * 100) + 2500, payment.RequestAmount);
            Assert.Equal("DK", payment.RequestCardType);
            Assert.Equal("shop7200", payment.ShopId);

            // A rejection is stored as a payment whose Error holds the reason, before the same
            // order is accepted.
            payments.ProcessReject(order, context, "Afvist", "10.0.0.2");
            Assert.Equal("Afvist", new DapperRepository().Query(new LatestPaymentQuery(order.Id)).Error);

            // CustomerService is initialized only for the accept call and disposed right after it.
            using (CustomerService.Initialize(() => "session", () => order))
                payments.ProcessAccept(order, context, "tx-1", "10.0.0.2");

            // The accepted payment must be the same record that Initialize created, now marked
            // successful and holding the transaction id.
            var accepted = new DapperRepository().Query(new LatestPaymentByNumericOrderIdQuery(7200001));
            Assert.Equal(payment.CreditcardPaymentId, accepted.CreditcardPaymentId);
            Assert.True(accepted.IsSuccess);
            Assert.Equal("tx-1", accepted.TransactionId);
            var stored = new OrderRepository()[order.Id];
            Assert.Equal(OrderStatus.CustomerApproved, stored.Status);
            // The fee of 25.00 with VAT is 20.00 without.
            Assert.Equal(20m, stored.Single(l => l.ItemId == 9000010).UnitPrice);
            // An approved order is expected to be listed among those still waiting for a
            // confirmation to the customer.
            Assert.Contains(stored.Id, new OrderRepository().CustomerApprovedButNoConfirmationSentToCustomer());
        }
    }
}
