/*
 * Loads the add-on service items for the current debtor context through ItemRepository. It can
 * then pick a subset of those items in a requested id order.
 */
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.AddonServices.Queries;

namespace CustomerShop.Domain.Areas.AddonServices.Repositories
{
	public class AddonServicesRepository
	{
		public static IEnumerable<Item> Items(bool filterItemsByAvailability)
		{
			// The debtor context comes from the shared DebtorService instance, so results depend
			// on whichever context is current.
			var context = DebtorService.Instance.Context();
			return new ItemRepository().Query(new AddOnServicesQuery(context, filterItemsByAvailability))
				.ToList();


		}

		public static IEnumerable<Item> Ids(IEnumerable<int> itemIds, bool filterByAvailablility)
		{
			// Loads every add-on item on each call and keys it by ItemId. ToDictionary throws if
			// two loaded items share an ItemId.
			var fixedItems = AddonServicesRepository.Items(filterByAvailablility).ToDictionary(i => i.ItemId, m => m);
			// Keeps the order of itemIds and drops unknown ids. For example, ids [7, 3, 99] with
			// items 3 and 7 yield items 7 then 3. This part is deferred until enumeration.
			return itemIds.Where(fixedItems.ContainsKey).Select(itemId => fixedItems[itemId]);
		}

	}
}
