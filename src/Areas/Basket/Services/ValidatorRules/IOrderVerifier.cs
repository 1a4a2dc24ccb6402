/*
 * One check run on an order line with its order, item and debtor context, returning a boolean.
 */
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Debtor.Model;

namespace CustomerShop.Domain.Areas.Basket.Services.ValidatorRules
{
    public interface IOrderVerifier
    {
        bool Process(DebtorContext context, Order order, OrderLine orderLine, Item item);
    }
}
