/*
 * Checks a basket order in two ways. ValidateNew runs every IOrderVerifier rule type found in this
 * assembly over each order line, saving and reloading the order when any rule changed it. Validate
 * reports lines whose quantity exceeds the stock of a remnant item and logs a warning when that
 * happens and warnings are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Extensions;

namespace CustomerShop.Domain.Areas.Basket.Services
{
    public class BasketValidator
    {
        private readonly OrderRepository orderRepository = new OrderRepository();

        private readonly bool _logWarnings;

        private readonly ItemRepository _itemRepository;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public BasketValidator(ItemRepository itemRepository = null, bool logWarnings = true)
        {
            _logWarnings = logWarnings;
            _itemRepository = itemRepository ?? new ItemRepository();
        }

        public Order ValidateNew(DebtorContext context, Order order)
        {
            var items = _itemRepository.Query(new ItemsByIdsQuery(order.CustomerId, order.DecendingOrderLines.Where(p => p != null).Select(p => p.ItemId)));

            var orderChanges = false;
            // Rule types are created through their parameterless constructor each time ValidateNew
            // runs.
            var validators = GetType().Assembly.GetTypesThatInheritFrom<ValidatorRules.IOrderVerifier>()
                    .Select(t => Activator.CreateInstance(t) as ValidatorRules.IOrderVerifier);
            foreach (var v in validators)
            {
                
                foreach (var orderLine in order.DecendingOrderLines)
                {
                    var item = items.FirstOrDefault(i => i.ItemId == orderLine.ItemId);
                    // Process sits before the ||, so every rule runs on every line even after an
                    // earlier one reported a change.
                    orderChanges = v.Process(context, order, orderLine, item) || orderChanges;
                }
            }

            return orderChanges
                    ? new Func<Order>(() =>
                            {
                                // order changed during validation: save and return order
                                orderRepository.SaveOrUpdate(order);

                                // Returns the order as read back from the repository after saving,
                                // not the in-memory instance.
                                return orderRepository[order.Id];
                            })()
                    : order;
        }

        public bool Validate(Order order, IEnumerable<Item> items, out IEnumerable<Tuple<Guid, string>> errors)
        {
            var result = CriticalItemsValidator(order, items, out errors);

            if (!result && _logWarnings)
            {
                var sb = new System.Text.StringBuilder("\bKurven gav en kritisk tilstand pga. for mange kritiske varer:\n").AppendLine(order.ToString());
                Log.Warn(sb.ToString());
            }

            return result;
        }

        private static bool CriticalItemsValidator(Order order, IEnumerable<Item> items, out IEnumerable<Tuple<Guid, string>> errors)
        {
            // Quantities of all lines sharing an ItemId are summed across the tree: with 3
            // remnants in stock and two lines of 2 each, 4 exceeds 3, so the item is critical and
            // both lines get an error.
            var criticalItems =
                    items.Where(i => i.IsRemnant).Where(i => i.QuantityInStock < order.DecendingOrderLines.Where(p => p.ItemId == i.ItemId).Sum(p => p.Quantity));

            errors = order.DecendingOrderLines.Where(o => criticalItems.Any(i => i.ItemId == o.ItemId))
                    .Select(o => Tuple.Create(o.Id, "Valgte antal er desværre ikke tilgængelig"));

            // True means no remnant item is over-ordered.
            return !criticalItems.Any();
        }
    }
}
