/*
 * Order rule that removes a line whose item could not be loaded, giving the removal a message
 * naming the item, and reports the change so the validator saves the order.
 */
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;

namespace CustomerShop.Domain.Areas.Basket.Services.ValidatorRules
{
    internal class ItemNotAvailableVerifier : IOrderVerifier
    {
        public bool Process(DebtorContext context, Order order, OrderLine orderLine, Item item)
        {
            // Lines with ItemId 0 are left alone.
            if (orderLine.ItemId == 0) return false;
            if (item != null) return false;

            var text = orderLine.Item != null ? $"Varen {orderLine.Item.Text1} ({orderLine.ItemId}) er desværre ikke længere tilgængelig og er blevet fjernet fra kurven." : $"Varen {orderLine.ItemId} er desværre ikke længere tilgængelig og er blevet fjernet fra kurven.";
            order.Remove(orderLine, text);
            return true;
        }
    }
}
