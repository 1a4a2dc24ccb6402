/*
 * Builds the display model of an order: money totals as strings, payment details and the matching
 * payment option, sorted basket lines, address, delivery and an expected delivery date. Map first
 * gathers item data, either from the items already held on every descending order line or by one
 * query by customer id and all their item ids. That same item set feeds each line's mapping and
 * the expected delivery calculation. Repositories not passed in are created on demand.
 */
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Areas.Payment.Queries;
using CustomerShop.Domain.Areas.Payment.Services;
using CustomerShop.Domain.Areas.Payment.ViewModel;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Basket.Model
{
    public class BasketUI
    {
        public IEnumerable<BasketItemUI> BasketItemUIs { get; set; }
        public DateTime Accepted { get; set; }
        public string TotalExclVat { get; set; }
        public string TotalInclVat { get; set; }
        public string TotalVat { get; set; }
        public PaymentViewModel PaymentViewModel { get; set; }
        public PaymentOption PaymentMethod { get; set; }
        public Guid? ApprovalToken { get; set; }
        public AddressUI Address { get; set; }
        public bool ShipToDealer { get; set; }
        public ViewModel.DeliveryUI Delivery { get; set; }
        public DateTime? ExpectedDelivery { get; set; }
        public Guid OrderId { get; set; }
        public int? NumericOrderId { get; set; }
        /// <summary>
        /// Walks depth first: each top-level item, then its own descending items, so parents always
        /// precede their children; BasketItemUIs must be set first, as Map does.
        /// </summary>
        public IEnumerable<BasketItemUI> DecendingBasketItems
        {
            get
            {
                foreach (var i in BasketItemUIs)
                {
                    yield return i;
                    foreach (var j in i.DecendingBasketItems)
                    {
                        yield return j;
                    }
                }
            }
        }

        public static BasketUI Map(Model.Order order, DebtorContext context, ItemRepository itemRepository = null, DapperRepository repository = null, bool fallbackToMaterializedItem = false)
        {
            IEnumerable<Item> items = null;
            var paymentDetails = new PaymentService().GetPaymentDetails(order, context);

            // The fallback needs no query and skips lines whose Item is null, so fewer items than
            // lines may result.
            if (fallbackToMaterializedItem)
            {
                items = order.DecendingOrderLines.Select(i => i.Item).Where(i => i != null);
            }
            else
            {
                itemRepository = itemRepository ?? new ItemRepository();
                items = itemRepository.Query(new ItemsByIdsQuery(order.CustomerId, order.DecendingOrderLines.Select(p => p.ItemId)));
            }

            repository = repository ?? new DapperRepository();
            // Yields null when no option for the customer and total matches the order's PaymentId,
            // and throws if several do.
            PaymentOption paymentOption = repository.Query(new PaymentTypesByCustomerIdQuery(context.CustomerId, order.TotalInclVat))
                .SingleOrDefault(p => p.PaymentId == order.PaymentId);

            var basketUI = new BasketUI
            {
                PaymentViewModel = PaymentViewModel.Map(paymentDetails),
                OrderId = order.Id,
                PaymentMethod = paymentOption,
                TotalExclVat = order.TotalPrice.MoneyString(),
                TotalVat = order.TotalVat.MoneyString(),
                TotalInclVat = order.TotalInclVat.MoneyString()
            };
            // Lines without an item sort as 0, so sort orders 2, none, 1 give none, 1, 2; equal
            // sort orders put the newest line first.
            basketUI.BasketItemUIs = order.OrderBy(i => i.Item?.SortOrder ?? 0)
                .ThenByDescending(i => i.Created)
                .Select(orderLine => BasketItemUI.Map(order, orderLine, items, context.ShopSetting, fallbackToMaterializedItem)).ToList();
            basketUI.ApprovalToken = order.ApprovalToken;
            basketUI.Address = AddressUI.Map(order);
            basketUI.ShipToDealer = order.ShipToDealer;
            basketUI.Delivery = ViewModel.DeliveryUI.Map(order);
            // DistinctBy keeps the first item per ItemId so ToDictionary cannot throw when one
            // item appears on two lines.
            basketUI.ExpectedDelivery = order.CalculateExpectedDelivery(context.ShopSetting, items.DistinctBy(i => i.ItemId).ToDictionary(i => i.ItemId, i => i));
            basketUI.NumericOrderId = order.NumericOrderId;
            // An order not yet accepted shows its creation time instead.
            basketUI.Accepted = order.Accepted ?? order.Created;
            return basketUI;
        }
    }
}
