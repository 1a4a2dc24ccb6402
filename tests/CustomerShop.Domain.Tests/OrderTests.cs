/*
 * Builds an order from three tire additions, checks its totals before and after removing a line,
 * rebuilds the event list from EventsJson and checks the delivery instruction text. SetMocked
 * supplies the context that Add receives, and the finally block clears it again even when an
 * assertion throws.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Model.OrderEvents;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class OrderTests
    {
        [Fact]
        public void Totals_after_a_merge_and_a_removal_item_count_and_the_removal_event_that_survives_EventsJson()
        {
            var context = new DebtorContext { ShopSetting = new ShopSetting { CustomerId = 1 } };
            DebtorService.SetMocked(context);
            try
            {
                // Item 1 twice at 100 plus item 2 once at 40 gives 240 net; the expected 60 VAT is
                // 25 % of that, so 300 with VAT.
                var order = new Order(Guid.NewGuid(), 1)
                    .Add(context, new Tire { ItemId = 1, CustomerPrice = 100 }, 1, 7)
                    .Add(context, new Tire { ItemId = 2, CustomerPrice = 40 }, 1, 7)
                    .Add(context, new Tire { ItemId = 1, CustomerPrice = 100 }, 1, 7);
                var removed = order.Single(l => l.ItemId == 2);
                Assert.Equal(240m, order.TotalPrice);
                Assert.Equal(60m, order.TotalVat);
                Assert.Equal(300m, order.TotalInclVat);

                // The removed line object is left at quantity 0, and the totals fall to 200 net,
                // 50 VAT and 250 with VAT.
                order.Remove(removed, "Udsolgt");

                Assert.Equal(0, removed.Quantity);
                Assert.Equal(200m, order.TotalPrice);
                Assert.Equal(50m, order.TotalVat);
                Assert.Equal(250m, order.TotalInclVat);
                Assert.Equal(2, order.ItemCount());

                // A new order with the same id, given only the serialized events, must rebuild the
                // single removal event with every field intact.
                var copy = new Order(order.Id, 1) { EventsJson = order.EventsJson };
                var @event = Assert.IsType<OrderLineRemovedEvent>(Assert.Single(copy.Events));
                Assert.Equal(order.Events.Single().EventId, @event.EventId);
                Assert.Equal(removed.Id, @event.OrderLineId);
                Assert.Equal(2, @event.ItemId);
                Assert.Equal("Udsolgt", @event.Reason);
                Assert.Equal(order.Id, @event.OrderId);

                // Backyard with a null custom text is expected to fill CustomDeliveryInstructions
                // with that choice's preset text.
                order.UpdateDeliveryInstruction(DeliveryInstruction.Backyard, null);
                Assert.Equal("I baghave uden kvit.", order.CustomDeliveryInstructions);
            }
            finally
            {
                DebtorService.SetMocked(null);
            }
        }
    }
}
