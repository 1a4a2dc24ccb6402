/*
 * Holds a shop order as a LINQ to SQL entity: header fields mapped to columns, a private list of
 * top-level order lines that can carry child lines, and a list of order events stored as JSON
 * through EventsJson. Add and AddGrouped build the line tree. Remove zeroes or drops a line and
 * records an OrderLineRemovedEvent. UpdateDynamicPrices reprices lines from an item query. Totals,
 * item counts, delivery estimates and the shop-pickup check walk DecendingOrderLines, so child
 * lines are counted wherever they sit. Destination, delivery-text and validation helpers read only
 * header fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using CustomerShop.Domain.Utilities.JSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TypeNameHandling = Newtonsoft.Json.TypeNameHandling;
using CustomerShop.Domain.Areas.Basket.Model.OrderEvents;
using CustomerShop.Domain.Areas.Payment.Model;


namespace CustomerShop.Domain.Areas.Basket.Model {
    /// <summary>
    /// Only members marked [Column] are mapped, so CustomDebtorEmail, EventsJson, Country,
    /// DeliveryCountry and CustomerVATGroupCode are not filled or saved through this table mapping.
    /// </summary>
    [Table]
    public class Order : IEntity, IEnumerable<OrderLine>, ICustomerVATGroupCodeProvider {
        /// <summary>
        /// Swaps in the given list object itself, so later edits to that list show up in the order.
        /// </summary>
        internal void SetOrderLineListForTests(List<OrderLine> lines) {
            orderLines = lines;
        }
        /// <summary>
        /// This can become null when EventsJson is set to the JSON text null, which is why Events
        /// and AddEvent both guard against null.
        /// </summary>
        private List<OrderEvent> events = new List<OrderEvent>();

        /// <summary>
        /// The error flag makes any compiled call to this constructor a build error, and it leaves
        /// Id as Guid.Empty and CustomerId as 0.
        /// </summary>
        [Obsolete("Persistance only", true)]
        public Order()
            : this(Guid.Empty, 0, CustomerVATGroupCode.National) {
        }

        private List<OrderLine> orderLines = new List<OrderLine>();

        public Order(Guid orderId, int customerId, CustomerVATGroupCode customerVATGroupCode = CustomerVATGroupCode.National, string remoteIP = null, string remoteClient = null) {
            RemoteIP = remoteIP;
            RemoteClient = remoteClient;
            // Created is stamped in UTC at construction, so a freshly built order never starts
            // with a default date.
            Created = DateTime.UtcNow;
            Id = orderId;
            CustomerId = customerId;
            CustomerVATGroupCode = customerVATGroupCode;
        }

        /// <summary>
        /// Empties only the line list; events and header fields stay as they are.
        /// </summary>
        public void Clear() {
            orderLines.Clear();
        }

        public Price TotalWithoutShipping() {
            // Child lines are summed as well, and any line whose ItemId is 9000000 is left out at
            // every depth.
            var totalWithoutShipping = DecendingOrderLines.Where(i => i.ItemId != 9000000).Sum(i => i.TotalPrice);
            return Price.WithoutVAT(totalWithoutShipping);
        }

        [Column]
        public OrderStatus Status { get; set; }

        [Column(Name = "OrderId")]
        public Guid Id { get; set; }

        [Column]
        public DateTime Created { get; set; }

        [Column(Name = "lastmodified")]
        public DateTime? LastModified { get; set; }

        [Column]
        public string Note { get; set; }

        [Column]
        public string CustomDeliveryInstructions { get; set; }

        [Column]
        public string Email { get; set; }

        public string CustomDebtorEmail { get; set; }

        [Column]
        public string Phone { get; set; }

        [Column]
        public string Zipcode { get; set; }

        [Column]
        public string City { get; set; }

        [Column]
        public string Address { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public Guid? ApprovalToken { get; set; }

        [Column]
        public int? NumericOrderId { get; set; }

        [Column]
        public bool ShipToAddressIsSameAsSellToAddress { get; set; }

        [Column]
        public bool ShipToDealer { get; set; }

        [Column]
        public string DeliveryName { get; set; }

        [Column]
        public string DeliveryAttention { get; set; }

        [Column]
        public string DeliveryAddress { get; set; }

        [Column]
        public string DeliveryAddress2 { get; set; }

        [Column]
        public string DeliveryZipcode { get; set; }

        [Column]
        public string DeliveryCity { get; set; }

        [Column]
        public DateTime? Accepted { get; set; }

        public decimal TotalPrice {
            // Includes nested lines, so a parent line of 100 with a child line of 20 gives 120.
            get { return DecendingOrderLines.Sum(o => o.TotalPrice); }
        }

        public IEnumerable<OrderEvent> Events {
            // Gives an empty sequence rather than null when the list was cleared by
            // deserialization.
            get { return events ?? Enumerable.Empty<OrderEvent>(); }
        }
        public decimal TotalPriceShopDependent(ShopSetting settings) {
            return settings.PricesIncludeVAT ? TotalInclVat : TotalPrice;
        }

        /// <summary>
        /// A line with no VAT computed counts as zero instead of making the sum null.
        /// </summary>
        public decimal TotalVat {
            get { return DecendingOrderLines.Sum(o => o.LineTotalVAT ?? decimal.Zero); }
        }

        public decimal TotalInclVat {
            // For example, lines totalling 150 with 37.50 VAT give 187.50.
            get { return TotalPrice + TotalVat; }
        }

        public Order Add(int itemId, int quantity, decimal price, int carId) {
            // Lines are merged on the pair ItemId and CarId, so the same item for two cars stays
            // as two lines; SingleOrDefault throws if two lines already match.
            var current = orderLines.SingleOrDefault(o => o.ItemId == itemId && o.CarId == carId);

            if (current != null)
                current.Quantity += quantity;
            else
                orderLines.Add(new OrderLine(Id, itemId, carId, 0) { Quantity = quantity, UnitPrice = price });

            return this;
        }

        public Order Add(DebtorContext context, Item item, int quantity, int carId) {
            OrderLine current = null;

            // When item is null no match is looked up, so a new line is always added.
            if (item != null)
                current = orderLines.SingleOrDefault(o => o.ItemId == item.ItemId && o.CarId == carId);

            if (current != null)
                current.UpdateItemAndPrice(context, item, current.Quantity += quantity, this);
            else
                orderLines.Add(new OrderLine(context, Id, default(Guid?), item, this, quantity, carId));

            return this;
        }

        public Order AddGrouped(int carId, int quantity, params Tuple<int, int, decimal>[] itemIdsAndPrices) {
            // Grouped lines are never merged; each call appends a new header line with ItemId 0
            // and the given quantity, and its children are added through OrderLine.Add.
            orderLines.Add(new OrderLine(Id, 0, carId, quantity).Add(itemIdsAndPrices));
            return this;
        }
        public Order AddGrouped(DebtorContext context, int carId, int quantity, params Tuple<Item, int>[] itemsWithQuantity) {
            orderLines.Add(new OrderLine(Id, 0, carId, quantity).Add(context, itemsWithQuantity, this));
            return this;
        }

        public Order AddGrouped(DebtorContext context, CarContext carContext, Tuple<Item, int> parent, params Tuple<Item, int>[] itemsWithQuantity) {
            // Unlike the other grouped overloads, the header line takes the parent item's id, item
            // and quantity, so it counts as a real item.
            orderLines.Add(new OrderLine(Id, parent.Item1.ItemId, carContext, parent.Item2) { Item = parent.Item1 }.Add(context, itemsWithQuantity, this));
            return this;
        }

        public IEnumerator<OrderLine> GetEnumerator() {
            // Iterates a snapshot of the list, so lines can be added or removed while a caller is
            // still enumerating.
            foreach (var orderLine in orderLines.ToList())
                yield return orderLine;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Appends as-is with no merging on ItemId and CarId, so duplicates stay separate lines.
        /// </summary>
        internal void Add(IEnumerable<OrderLine> lines) {
            orderLines.AddRange(lines);
        }

        public override string ToString() {
            var builder = new StringBuilder("\nORDER\n")
                .AppendFormat("CustomerId: {0}\n", CustomerId)
                .AppendFormat("Navn: {0}\n", Name)
                .AppendFormat("Addresse: {0}\n", Address);

            // Each line formats itself; this adds only the header text around the lines.
            orderLines.ForEach(line => builder.Append(line.ToString()));
            return builder.ToString();
        }

        public IEnumerable<OrderLine> DecendingOrderLines {
            get {
                // Depth-first: each top-level line comes first, followed by whatever that line's
                // own DecendingOrderLines yields.
                foreach (var orderLine in this) {
                    yield return orderLine;
                    foreach (var childLine in orderLine.DecendingOrderLines)
                        yield return childLine;
                }
            }
        }

        [Column]
        public bool IsOrderConfirmationSentToDebtor { get; set; }
        [Column]
        public bool IsOrderConfirmationSentToCustomer { get; set; }

        [Column(Name = "DeliveryInstruction")]
        private DeliveryInstruction? _deliveryInstruction;

        public DeliveryInstruction DeliveryInstruction {
            // A null database value reads back as Unspecified, and setting a value always stores a
            // non-null one.
            get { return _deliveryInstruction ?? DeliveryInstruction.Unspecified; }
            set { _deliveryInstruction = value; }
        }

        [Column]
        public AddressType AddressType { get; set; }
        [Column]
        public ShipmentType ShipmentType { get; set; }
        [Column]
        public bool? MountInWorkshop { get; set; }

        [Column]
        public string Attention { get; set; }

        [Column]
        public int CustomerId { get; set; }

        [Column]
        public PaymentOptionType? PaymentId { get; set; }
        [Column]
        public string RemoteIP { get; set; }
        [Column]
        public string RemoteClient { get; set; }
        /// <summary>
        /// TypeNameHandling.Auto writes a type name whenever an event's runtime type differs from
        /// OrderEvent, so subclasses such as OrderLineRemovedEvent deserialize as themselves, with
        /// names resolved through ShortNameSerializationBinder. Lazy builds the settings once, on
        /// first use.
        /// </summary>
        private static readonly Lazy<JsonSerializerSettings> EventSerializationSettings = new Lazy<JsonSerializerSettings>(
            () => new JsonSerializerSettings() {
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = new ShortNameSerializationBinder<OrderEvent>()
            });

        public string EventsJson {
            get {
                try {
                    // Any serialization error gives null instead of throwing.
                    return JsonConvert.SerializeObject(events, EventSerializationSettings.Value);
                }
                catch (Exception) {
                    return null;
                }
            }
            set {
                try {
                    // Any deserialization error, including a null value, leaves an empty list, so
                    // a bad stored value loses the events without stopping the load.
                    events = JsonConvert.DeserializeObject<List<OrderEvent>>(value, EventSerializationSettings.Value);
                }
                catch (Exception)
                {
                    events = new List<OrderEvent>();
                }
            }
        }

        [Column]
        public Guid? DeliveryAddressId { get; set; }

        public bool RequiresShopPickup() {
            // Only items of type AddonServiceItem can require pickup, and lines with no loaded
            // item are skipped.
            return DecendingOrderLines.Select(i => i.Item)
                .Where(i => i != null).OfType<AddonServiceItem>()
                .Any(i => i.MountInShopOnly);
        }

        public override int GetHashCode() {
            int result = 0;

            // Folds each top-level line into the hash in list order; each step is result = result
            // * 397 XOR next hash, so with no lines and CustomerId 5 the result is 5 before Status
            // is folded in. Changing any line or these fields changes the hash.
            orderLines.ToList().ForEach(orderline => {
                result = (result * 397) ^ orderline.GetHashCode();
            });

            result = (result * 397) ^ CustomerId;
            result = (result * 397) ^ Status.GetHashCode();
            result = (result * 397) ^ Id.GetHashCode();
            result = (result * 397) ^ Created.GetHashCode();
            result = (result * 397) ^ (LastModified.HasValue ? LastModified.Value.GetHashCode() : 0);
            result = (result * 397) ^ (Note != null ? Note.GetHashCode() : 0);

            return result;
        }

        private IDictionary<int, Item> JoinWithOrder(IDictionary<int, Item> items) {
            // ItemId 0, as used by grouped header lines, is dropped, and Contains walks the line
            // tree again for each dictionary entry.
            var orderItemIds = DecendingOrderLines.Select(d => d.ItemId).Where(d => d != 0);

            return items.Where(i => orderItemIds.Contains(i.Key)).ToDictionary(d => d.Key, f => f.Value);
        }

        public DateTime? CalculateExpectedDelivery(ShopSetting setting, IDictionary<int, Item> items) {
            items = JoinWithOrder(items);

            // When no given item is on the order, Max over the nullable dates returns null, and
            // the method returns null before the second Max runs.
            var maxExpectedDeliveryDate = items.Values.Max(d => d.CalculateExpectedDelivery(setting));
            if (maxExpectedDeliveryDate == null) return null;
            var maxAdditionalDeliveryTime = items.Values.Max(m => m.AdditionalDeliveryTime);

            // The latest date and the largest extra time may come from different items, so item A
            // on day 3 with 1 extra day and item B on day 5 with none gives day 6.
            return maxExpectedDeliveryDate + maxAdditionalDeliveryTime;
        }

        public void UpdateDynamicPrices(ItemRepository itemRepository, DebtorContext debtorContext) {
            // One query covers every line at every depth; lines with no matching item are skipped
            // further down.
            var items = itemRepository.Query(new ItemsByIdsQuery(debtorContext.CustomerId, DecendingOrderLines.Select(i => i.ItemId)));
            // Maps each line to its item, or to null when the query returned none, and
            // context-priced items receive this map so they can price against the rest of the
            // order.
            Dictionary<OrderLine, Item> orderItemMap = DecendingOrderLines.ToDictionary(i => i, l => items.FirstOrDefault(q => q.ItemId == l.ItemId));
            // The lines are copied before the loop, so repricing that changes the line tree does
            // not disturb the iteration.
            List<OrderLine> orderlines = DecendingOrderLines.ToList();
            foreach (var orderLine in orderlines) {
                var item = items.FirstOrDefault(i => i.ItemId == orderLine.ItemId);
                if(item == null)
                    continue;

                var contextPriced = item as IContextPriced;
                if (contextPriced != null) {
                    // Only when the item reports a price change does the line reload its item and
                    // price, with its quantity unchanged.
                    if(contextPriced.UpdatePrice(this, debtorContext, orderItemMap))
                        orderLine.UpdateItemAndPrice(debtorContext, item, orderLine.Quantity, this);
                }
                else
                    orderLine.UnitPrice = item.RetailPriceWithoutVAT(debtorContext.ShopSetting);
            }
        }


        public int ItemCount() {
            // Top-level lines whose ItemId is one of the fixed items are not counted.
            var fixedItemIds = FixedItemRepository.FixedItems.Values.Select(i => i.ItemId);
            var countedLines = this.Where(d => !fixedItemIds.Contains(d.ItemId)).ToList();
            // Child lines are counted only when their ParentId resolves to a line in this order
            // and their item is an UpsaleItem; other child lines add nothing to the count.
            var upsaleLines = DecendingOrderLines.Where(p => p.ParentId != null).Select(i => new {line = i, parent = DecendingOrderLines.FirstOrDefault(p => p.Id == i.ParentId)}).Where(p => p.parent != null).Where(l => l.line.Item is UpsaleItem).Select(f => f.line).ToList();
            countedLines = countedLines.Concat(upsaleLines).ToList();

            return countedLines.Sum(i => i.Quantity);
        }


        public bool IsEmpty() {
            return ItemCount() == 0;
        }

        public void Remove(OrderLine orderLine, string reason) {
            var removed = false;

            // Only a top-level line is matched here; nested lines are searched through each
            // top-level line's own Remove.
            var foundDirectOrderLine = orderLines.FirstOrDefault(i => i.Id == orderLine.Id);
            if(foundDirectOrderLine != null) {
                removed = true;
                // A direct line is zeroed in place, not taken out of the list, so it stays in the
                // enumeration with a quantity and totals of 0.
                foundDirectOrderLine.Quantity = 0;
                foundDirectOrderLine.LineTotalExclVAT = foundDirectOrderLine.LineTotalVAT = foundDirectOrderLine.LineTotalInclVAT = 0;
            }

            foreach(OrderLine orderLineInOrder in orderLines)
                removed = removed || orderLineInOrder.Remove(orderLine);

            // An event is recorded only when the line was found, and it keeps the caller's reason.
            if (removed) {
                AddEvent(new OrderLineRemovedEvent {
                    OrderLineId = orderLine.Id,
                    ItemId = orderLine.ItemId,
                    Reason = reason
                });
            }
        }

        public void AddEvent(OrderEvent @event) {
            // The event is stamped with the order's current Id, so adding events before Id is set
            // stamps the wrong id.
            @event.OrderId = Id;
            events = events ?? new List<OrderEvent>();
            events.Add(@event);
        }

        public static string ParseDeliveryInstruction(DeliveryInstruction deliveryInstruction, string customDeliveryInstructions) {
            // Each fixed choice maps to a fixed text, Custom passes the caller's text through, and
            // any other value throws.
            switch (deliveryInstruction) {
                case DeliveryInstruction.Unspecified:
                    return "";
                case DeliveryInstruction.FrontDoor:
                    return "Ved hoveddør uden kvit.";
                case DeliveryInstruction.Carport:
                    return "I carport/garage uden kvit.";
                case DeliveryInstruction.Shed:
                    return "I skur uden kvit.";
                case DeliveryInstruction.Backyard:
                    return "I baghave uden kvit.";
                case DeliveryInstruction.DeliveryCentral:
                    return "Med retur til FC";
                case DeliveryInstruction.Custom:
                    return customDeliveryInstructions;
                default:
                    throw new ArgumentOutOfRangeException("deliveryInstruction");
            }
        }

        public void UpdateDeliveryInstruction(DeliveryInstruction deliveryInstruction, string customDeliveryInstructions) {
            // Stores only the resulting text; the DeliveryInstruction property is not changed by
            // this.
            CustomDeliveryInstructions = ParseDeliveryInstruction(deliveryInstruction, customDeliveryInstructions);
        }

        public IEnumerable<string> CheckValidity() {
            // Yields one message for each required field that is null, empty or whitespace,
            // checked lazily in this order; an empty result means every field is filled.
            if (string.IsNullOrWhiteSpace(Name))
                yield return "Navn skal udfyldes";

            if (string.IsNullOrWhiteSpace(Address))
                yield return "Adresse skal udfyldes";

            if (string.IsNullOrWhiteSpace(City))
                yield return "By skal udfyldes";

            if (string.IsNullOrWhiteSpace(Zipcode))
                yield return "Postnummer skal udfyldes";

            if (string.IsNullOrWhiteSpace(Phone))
                yield return "Telefon skal udfyldes";

            if (string.IsNullOrWhiteSpace(Email))
                yield return "Email skal udfyldes";
        }

        public CustomerVATGroupCode CustomerVATGroupCode { get; set; }
        public string Country { get; set; }
        public string DeliveryCountry{ get; set; }


        public string GetDestinationCountry() {
            // ShipToDealer is checked before the same-address flag and overrides it.
            if (ShipToDealer)
                return "dk"; //always dk for dealers for now.

            if (ShipToAddressIsSameAsSellToAddress)
                return Country;

            return DeliveryCountry; 
        }

        public string GetDestinationZipcode() {
            // Only Custom and MyAddress pick a zipcode; any other shipment type falls through to
            // an empty string.
            switch (ShipmentType) {
                case ShipmentType.Custom:
                    return DeliveryZipcode;
                case ShipmentType.MyAddress:
                    return Zipcode;
            }
            return "";
        }
    }
}
