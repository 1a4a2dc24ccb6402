/*
 * Builds the display model of one basket line from an OrderLine and its catalogue Item, with child
 * lines nested beneath it. The settings-based Map copies id and quantity, lets the item-based Map
 * fill texts, size and image, then converts prices through the debtor's VAT service. The recursive
 * Map walks child order lines in sort order, builds a model for each and narrows the allowed
 * quantities to those every line in the tree accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Repositories;
using Tire = CustomerShop.Domain.Areas.Products.Model.Tire;
using VatPrice = CustomerShop.Domain.Areas.VAT.Models.Price;
using CustomerShop.Domain.Areas.VAT;
using CustomerShop.Domain.Utilities;
using System.IO;

namespace CustomerShop.Domain.Areas.Basket.Model
{
	public class BasketItemUI
	{
	    public int ItemId { get; set; }
        public int CarId { get; set; }
        public int Quantity { get; set; }
        public string Text1 { get; set; }
        public string Price { get; set; }
        public string TotalPrice { get; set; }
        public DateTime? ExpectedDelivery { get; set; }
        public string CarDescription { get; set; }
        public string ExtendedCarDescription { get; set; }
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
	    public string Image { get; set; }
        public int? AddToItem { get; set; }
        public List<BasketItemUI> Children = new List<BasketItemUI>();
        /// <summary>
        /// Yields descendants depth first, each child followed by its own descendants, so children
        /// A (holding A1) and B come as A, A1, B.
        /// </summary>
        public IEnumerable<BasketItemUI> DecendingBasketItems
        {
            get
            {
                foreach (var child in Children)
                {
                    yield return child;
                    foreach (var d in child.DecendingBasketItems)
                        yield return d;
                }
            }
        }

		public static BasketItemUI Map(OrderLine orderLine)
		{
			return new BasketItemUI { ItemId = orderLine.ItemId, Quantity = orderLine.Quantity };
		}

        public static BasketItemUI MapLight(OrderLine orderLine, Item item)
		{
			return new BasketItemUI { ItemId = orderLine.ItemId, Quantity = orderLine.Quantity, ItemType = item != null ? item.GetType().Name.Camelcase(): ""};
		}



    public static void Map(Order order, DebtorContext context, Item item, BasketItemUI basketItem)
		{
            // Without an item the model keeps only what the caller already set, such as id and
            // quantity.
            if (item == null) return;
		    basketItem.QuantityFollowsParent = item.QuantityFollowsParent;
		    basketItem.IsReadonly = item.IsReadonly;
			basketItem.ItemType = item.GetType().Name.Camelcase();
			basketItem.Text1 = $"{item.Text1} {item.Text2}";
			basketItem.Note = item.GetNote(order, context);
			var tire = item as Tire;
			// Tires with a size get it prefixed to the line text and their numeric size copied,
			// while rims take the rim size.
			if (!string.IsNullOrWhiteSpace(tire?.TyreSize))
			{
				basketItem.Text1 = $"{tire.TyreSize} {basketItem.Text1}";
				basketItem.Size = tire.Size;
			}
			var rim = item as Rim;
			if (rim != null)
				 basketItem.Size = rim.RimSize; 
			// The image comes from the first non-blank path in the order small, normal, large.
			if (!string.IsNullOrWhiteSpace(item.ImagePathSmall))
			{
				basketItem.Image = Path.Combine("https://www.shop.example/itemimages/", item.ImagePathSmall);
			}
			// ReSharper disable SpecifyACultureInStringConversionExplicitly
			else if (!string.IsNullOrWhiteSpace(item.ImagePathNormal))
				 basketItem.Image = Path.Combine("https://www.shop.example/itemimages/", item.ImagePathNormal);
			else if (!string.IsNullOrWhiteSpace(item.ImagePathLarge))
				 basketItem.Image = Path.Combine("https://www.shop.example/itemimages/", item.ImagePathLarge);
			// ReSharper restore SpecifyACultureInStringConversionExplicitly
		}

	    public string Note { get; set; }
        public bool QuantityFollowsParent { get; set; }
	    public bool IsReadonly { get; set; }

	    public static BasketItemUI Map(Order order, OrderLine orderLine, Item item, ShopSetting settings)
		{
			var debtorContext = DebtorService.Instance.Context(settings.CustomerId);
			var basketItem = Map(orderLine);
			Map(order, debtorContext, item, basketItem);
			// Line prices are treated as excluding VAT and passed through the VAT service with
			// item and order, so shown unit and total prices follow the order's VAT setting.
			var price = debtorContext.VATService.Update(VatPrice.WithoutVAT(orderLine.UnitPrice), item, order);
			basketItem.Price = price.DisplayPriceString(settings);
			var totalPrice = debtorContext.VATService.Update(VatPrice.WithoutVAT(orderLine.TotalPrice), item, order);
			basketItem.TotalPrice = totalPrice.DisplayPriceString(settings);
			basketItem.Id = orderLine.Id;
			basketItem.ParentId = orderLine.ParentId;
			basketItem.ExpectedDelivery = item?.CalculateExpectedDelivery(settings);
			// A CarId of zero means no car; the registration text is added only when the car is
			// found and a number is present.
			if (orderLine.CarId != 0)
			{
				basketItem.CarId = orderLine.CarId;
				var car = new CarRepository().ByCarId(basketItem.CarId);
				if (car != null)
				{
					basketItem.CarDescription = $"{car.Brand} {car.Model} {car.Edition}";
					if (!string.IsNullOrWhiteSpace(orderLine.RegistrationNumber))
						basketItem.ExtendedCarDescription = $"Registreringsnummer: {orderLine.RegistrationNumber} (Bil ID {car.CarId})";
				}
			}
			return basketItem;
		}

		public int? Size { get; set; }
    public string ItemType { get; set; }

    public static BasketItemUI Map(Order order, OrderLine orderLine, IEnumerable<Item> items, ShopSetting settings, bool fallbackToMaterializedItem)
		{
            // With fallbackToMaterializedItem set, an item already loaded on the line wins;
            // otherwise it is looked up in items by ItemId and may be null.
            var item = (fallbackToMaterializedItem && orderLine.Item != null) ? orderLine.Item : items.FirstOrDefault(i => i.ItemId == orderLine.ItemId);
			var result = Map(order, orderLine, item, settings);
		    // Lines without an item start from the options 0 to 19.
		    var quantityOptions = item != null ? item.OrderQuantiyOptions : Enumerable.Range(0, 20);
		    var sorted = Sort(orderLine);
			foreach (var ol in sorted)
			{
                var child = Map(order, ol, items, settings, fallbackToMaterializedItem);
				result.Add(child);
                // The join keeps only values found in both lists, e.g. parent 1,2,4 and child
                // 2,4,8 leave 2,4; repeats it may produce are removed by Distinct below.
                quantityOptions = quantityOptions.Join(child.OrderQuantiyOptions, thisKey => thisKey, thatKey=> thatKey, (thisKey, thatKey) => thisKey).ToList();
            }
			result.OrderQuantiyOptions = quantityOptions.Distinct();
			return result;
		}

	    private static IEnumerable<OrderLine> Sort(OrderLine orderLine)
	    {
			// Child lines whose Item is not loaded sort as order 0.
			return orderLine.OrderBy(i => i.Item == null ? 0 : i.Item.SortOrder).ToList();
	    }

	    public IEnumerable<int> OrderQuantiyOptions { get; set; }
		public string ErrorText { get; set; }

		private void Add(BasketItemUI basketItemUI)
		{
			Children.Add(basketItemUI);
		}
	}
}
