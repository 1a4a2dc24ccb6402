/*
 * Creates or loads a customer's basket order and reprices it. Initialize must be called before
 * CreateOrRetrive, which throws otherwise; its two static resolvers supply the IP and client text
 * stored on new orders. Both fresh and loaded orders get any missing fixed items added, and Update
 * recalculates line prices and saves.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Delivery.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Repositories;

namespace CustomerShop.Domain.Areas.Basket.Services
{
    public class BasketService
    {
        private static Func<string> remoteIPResolver;

        private static Func<string> remoteClientResolver;

        public static void Initialize(Func<string> remoteIPResolver, Func<string> remoteClientResolver)
        {
            BasketService.remoteIPResolver = remoteIPResolver;
            BasketService.remoteClientResolver = remoteClientResolver;
        }

        public Order CreateOrRetrive(Guid? orderId, int customerId)
        {
            DebtorContext dc = DebtorService.Instance.Context();
            if (remoteIPResolver == null || remoteClientResolver == null)
                throw new ApplicationException("BasketService must be initialized with remoteIPResolver and remoteClientResolver");
            Order order = null;
            // A stored order is used when found; otherwise a new Basket order is made under the
            // requested id, or a new guid when none was given, with the VAT group of the
            // customer's default country.
            if (orderId.HasValue)
                order = new OrderRepository()[orderId.Value];

            var vatGroupCode = new CountryService(customerId).GetDefaultSync().VATGroupCode;
            var newOrderID = orderId ?? Guid.NewGuid();
            var o = order ?? new Order(newOrderID, customerId, vatGroupCode, remoteIPResolver(), remoteClientResolver())
            {
                Status = OrderStatus.Basket
            };
            InitializeOrder(o);

            return o;
        }

        private static void InitializeOrder(Order order)
        {
            var context = DebtorService.Instance.Context();
            // Each fixed item absent from the order's lines is added with quantity 1, and the
            // order is saved only when at least one was added.
            var fixedItems = FixedItemRepository.FixedItems.Values.Where(fixedItem => order.All(i => i.ItemId != fixedItem.ItemId)).ToList();
            if (!fixedItems.Any()) return;
            foreach (var item in fixedItems)
                order.Add(context, item, 1, 0);
            new OrderRepository().SaveOrUpdate(order);
        }

        public void Update(Order order)
        {
            var context = DebtorService.Instance.Context();
            var itemIds = order.DecendingOrderLines.Select(i => i.ItemId);
            var items = new ItemRepository().Query(new ItemsByIdsQuery(context.CustomerId, itemIds));
            // Items implementing IContextPriced are skipped; every line holding a remaining item,
            // at any depth, gets item and price refreshed at its current quantity before dynamic
            // prices are updated and the order saved.
            foreach (var item in items.Where(i => !(i is IContextPriced)))
            {
                var orderLines = order.DecendingOrderLines.Where(i => i.ItemId == item.ItemId);
                foreach (var orderLine in orderLines)
                    orderLine.UpdateItemAndPrice(context, item, orderLine.Quantity, order);
            }

            order.UpdateDynamicPrices(new ItemRepository(), DebtorService.Instance.Context());
            new OrderRepository().SaveOrUpdate(order);
        }
    }
}
