/*
 * Item type that can reprice itself for an order, given the debtor context and a line-to-item map.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public interface IContextPriced
    {
        bool UpdatePrice(Order order, DebtorContext context, IDictionary<OrderLine, Item> orderLineItems);
    }
}
