/*
 * A persisted basket line that also forms a tree: it keeps a private list of child lines whose
 * ParentId is its Id, filled by the Add overloads. UpdateItemAndPrice sets the unit price and the
 * rounded line totals after the customer VAT adjustment, while the price-only constructor leaves
 * those totals null. The Item is stored as JSON through ItemJson. Equality, hashing, ToString,
 * Remove and DecendingOrderLines recurse into the children, while enumeration yields direct
 * children only.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Text;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.VAT;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Utilities.JSON;
using Newtonsoft.Json;

namespace CustomerShop.Domain.Areas.Basket.Model
{
	[Table]
	public class OrderLine : IEntity, IEnumerable<OrderLine>, IItemVATGroupCodeProvider
	{
		/// <summary>
		/// Marked obsolete as an error, so calling this constructor from code fails to compile. It
		/// chains with a null car context, giving CarId 0 and an empty RegistrationNumber.
		/// </summary>
		[Obsolete("Persistence only", true)]
		public OrderLine()
			: this(Guid.Empty, 0, null)
		{
		}

		private readonly List<OrderLine> orderLines = new List<OrderLine>();

		internal OrderLine(Guid orderId, int itemId, CarContext carContext, int quantity = 0)
		{
			OrderId = orderId;
			Id = Guid.NewGuid();
			Created = DateTime.UtcNow;
			ItemId = itemId;
			CarId = carContext != null ? carContext.CarId : 0;
			RegistrationNumber = carContext != null ? carContext.RegistrationNumber : string.Empty;
			Quantity = quantity;
		}

		/// <summary>
		/// Unlike the car-context constructor, this one leaves RegistrationNumber null.
		/// </summary>
		internal OrderLine(Guid orderId, int itemId, int carId, int quantity = 0)
		{
			OrderId = orderId;
			Id = Guid.NewGuid();
			Created = DateTime.UtcNow;
			ItemId = itemId;
			CarId = carId;
			Quantity = quantity;
		}

		/// <summary>
		/// Used for child lines built from a given price. Line totals, VAT fields and Item stay
		/// unset, and CarId is 0.
		/// </summary>
		internal OrderLine(Guid orderId, Guid parentId, int itemId, decimal price, int quantity = 0)
		{
			OrderId = orderId;
			ParentId = parentId;
			Id = Guid.NewGuid();
			Created = DateTime.UtcNow;
			ItemId = itemId;
			UnitPrice = price;
			Quantity = quantity;
		}

		internal OrderLine(DebtorContext context, Guid orderId, Guid? parentId, Item item, ICustomerVATGroupCodeProvider customerVATGroupCodeProvider, int quantity = 0, int carId = 0)
		{
			OrderId = orderId;
			ParentId = parentId;
			Id = Guid.NewGuid();
			Created = DateTime.UtcNow;
			Quantity = quantity;
			CarId = carId;
			UpdateItemAndPrice(context, item, quantity, customerVATGroupCodeProvider);
		}

		/// <summary>
		/// Quantity is only used to compute the totals and is not stored here, so callers must keep
		/// the Quantity property in step with it.
		/// </summary>
		public void UpdateItemAndPrice(
			DebtorContext context,
			Item item,
			int quantity,
			ICustomerVATGroupCodeProvider customerVATGroupCodeProvider)
		{
			Item = item;
			ItemId = item.ItemId;

			var priceWithoutCustomer = Price.WithoutVAT(item.RetailPriceWithoutVAT(context.ShopSetting));
			var priceWithCustomer = new VATService().Update(priceWithoutCustomer, item, customerVATGroupCodeProvider);

			// UnitPrice is the retail price before the customer VAT update, while the totals below
			// use the updated price.
			UnitPrice = priceWithoutCustomer.AmountWithoutVAT;
			LineTotalExclVAT = Math.Round(priceWithCustomer.AmountWithoutVAT * quantity, 2);
			LineTotalInclVAT = Math.Round(priceWithCustomer.AmountWithVAT * quantity, 2);
			
			ItemVATGroupCode = item.ItemVATGroupCode;
			VATPercentage = priceWithCustomer.VATPercentage;
			// VAT is taken from the already rounded totals, so excl plus VAT always equals incl.
			// For example, updated amounts 3.333 and 4.03293 with quantity 2 give 6.67 and 8.07,
			// so VAT is 1.40.
			LineTotalVAT = Math.Round(LineTotalInclVAT.Value - LineTotalExclVAT.Value, 2);
		}

		[Column]
		public decimal VATPercentage { get; set; }

		[Column]
		public ItemVATGroupCode ItemVATGroupCode { get; set; }

		/// <summary>
		/// Cena bez DPH
		/// </summary>
		[Column]
		public decimal? LineTotalExclVAT { get; set; }

		/// <summary>
		/// Suma DPH
		/// </summary>
		[Column]
		public decimal? LineTotalVAT { get; set; }

		/// <summary>
		/// Celkova cena
		/// </summary>
		[Column]
		public decimal? LineTotalInclVAT { get; set; }

		[Column(Name = "OrderLineId")]
		public Guid Id { get; set; }

		[Column]
		public string RegistrationNumber { get; set; }

		[Column]
		public Guid OrderId { get; set; }

		[Column]
		public Guid? ParentId { get; set; }

		[Column]
		public int ItemId { get; set; }

		[Column]
		public decimal UnitPrice { get; set; }

		[Column]
		public int CarId { get; set; }

		[Column]
		public int Quantity { get; set; }

		[Column(Name = "lastmodified")]
		public DateTime? LastModified { get; set; }

		[Column]
		public DateTime Created { get; set; }

		/// <summary>
		/// Unrounded and computed from UnitPrice rather than from the line totals, so it can differ
		/// from LineTotalExclVAT.
		/// </summary>
		public decimal TotalPrice => this.UnitPrice * Quantity;

		public IEnumerable<OrderLine> DecendingOrderLines
		{
			get
			{
				// Pre-order, depth first, without this line itself: children B (with child C) and
				// D yield B, C, D. ToList snapshots each level before yielding.
				foreach (var orderLine in orderLines.ToList())
				{
					yield return orderLine;
					foreach (var line in orderLine.DecendingOrderLines.ToList()) yield return line;
				}
			}
		}

		[Column]
		public string ItemJson
		{
			// Serialisation errors are swallowed, so a failing getter stores null and a failing
			// setter leaves Item null.
			get { try { return JsonConvert.SerializeObject(Item, typeof(Item), ItemSerializationSettings.Value); } catch (Exception) { return null; } }
			set { try { Item = JsonConvert.DeserializeObject<Item>(value, ItemSerializationSettings.Value); } catch (Exception) { Item = null; } }
		}

		public Item Item { get; set; }

		public IEnumerator<OrderLine> GetEnumerator()
		{
			// Yields direct children only; use DecendingOrderLines for the whole subtree.
			return orderLines.GetEnumerator();
		}

		#region Equals, ToString, GetHashCode
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requires the exact type, so an instance of a derived type never equals an OrderLine.
			if (obj.GetType() != typeof(OrderLine)) return false;
			return Equals((OrderLine)obj);
		}

		/// <summary>
		/// Children are compared as well, as GetHashCode mixes them in.
		/// </summary>
		public bool Equals(OrderLine other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Totals, VAT fields, CarId, RegistrationNumber and Item are not part of equality.
			return other.Id.Equals(Id) && other.OrderId.Equals(OrderId) && other.ParentId.Equals(ParentId) &&
				   other.ItemId == ItemId && other.UnitPrice == UnitPrice && other.Quantity == Quantity && other.LastModified.Equals(LastModified) &&
				   other.Created.Equals(Created) && other.orderLines.SequenceEqual(orderLines);
		}

		public override int GetHashCode()
		{
			// Overflow from the 397 multiplier wraps instead of throwing.
			unchecked
			{
				int result = Id.GetHashCode();
				result = (result * 397) ^ OrderId.GetHashCode();
				result = (result * 397) ^ (ParentId.HasValue ? ParentId.Value.GetHashCode() : 0);
				result = (result * 397) ^ ItemId;
				result = (result * 397) ^ UnitPrice.GetHashCode();
				result = (result * 397) ^ Quantity;
				result = (result * 397) ^ (LastModified.HasValue ? LastModified.Value.GetHashCode() : 0);
				result = (result * 397) ^ Created.GetHashCode();
				foreach(var i in orderLines) result = (result * 397) ^ i.GetHashCode();
				return result;
			}
		}

		public override string ToString()
		{
			var builder =
				new StringBuilder("\nOrderLine\n").AppendFormat(" Item: {0}\n", ItemId).AppendFormat(" Quantity: {0}\n", Quantity);
			if(Item != null) builder.AppendFormat("{0} ({1})", Item.GetType().Name, Item.Text1);
			orderLines.ForEach(line => builder.Append(line.ToString()));
			return builder.ToString();
		}
		#endregion

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Built once on first use and shared by all lines. Auto type-name handling writes a type
		/// name only when the runtime type differs from Item.
		/// </summary>
		private static readonly Lazy<JsonSerializerSettings> ItemSerializationSettings = new Lazy<JsonSerializerSettings>(() =>
			new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				Binder = new ShortNameSerializationBinder<Item>()
			}
		);

		public OrderLine Add(Tuple<int, int, decimal>[] itemIdsAndPrices)
		{
			// Each tuple is (quantity, itemId, price): (2, 500, 9.90) adds a child for item 500 at
			// 9.90 with quantity 2, parented to this line.
			orderLines.AddRange(itemIdsAndPrices.Select(item => new OrderLine(OrderId, Id, item.Item2, item.Item3, item.Item1)));
			return this;
		}

		public OrderLine Add(DebtorContext context, Tuple<Item, int>[] itemsWithQuantity, ICustomerVATGroupCodeProvider customerVATGroupCodeProvider)
		{
			// Children get CarId 0 and are priced through UpdateItemAndPrice with their own
			// quantity.
			orderLines.AddRange(itemsWithQuantity.Select(item => new OrderLine(context, OrderId, Id, item.Item1, customerVATGroupCodeProvider, item.Item2, 0)));
			return this;
		}

		public void Add(IEnumerable<OrderLine> children)
		{
			orderLines.AddRange(children);
		}
		
		/// <summary>
		/// Removal is soft: the matching line's quantity and totals are set to 0 and the line stays
		/// in the tree. The search goes by Id and covers all descendants.
		/// </summary>
		public bool Remove(OrderLine orderLine)
		{
			// Only direct children are checked first, matched by Id alone. Item and UnitPrice are
			// left untouched.
			var l = orderLines.FirstOrDefault(i => i.Id == orderLine.Id);
			if(l != null)
			{
				l.Quantity = 0;
				l.LineTotalExclVAT = l.LineTotalVAT = l.LineTotalInclVAT = 0;
				return true;
			}

			var anyRemoved = false;
			foreach(var i in orderLines.ToList())
				anyRemoved = anyRemoved || i.Remove(orderLine);
			return anyRemoved;
		}
	}
}
