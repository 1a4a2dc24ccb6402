/*
 * Defines three static pseudo-items that group wheel products, keyed 9100000 to 9100002. All wraps
 * them in a new dictionary. Ids maps requested ids to the groups in input order and drops unknown
 * ids. FindMatchingGroup picks a group from the product types present in a set of items.
 */
using CustomerShop.Domain.Areas.Products.Model;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public class ItemGroupRepository
    {
        /// <summary>
        /// All, Ids and FindMatchingGroup hand out these same shared instances, so a change made
        /// through one caller is seen by every other caller.
        /// </summary>
        static ItemGroup completeGroup = new ItemGroup {ItemId = 9100000, Text1 = "Komplethjul, dæk + fælg"};
        static ItemGroup rimGroup = new ItemGroup {ItemId = 9100001, Text1 = "Sæt med fælge"};
        static ItemGroup tireGroup = new ItemGroup { ItemId = 9100002, Text1 = "Sæt med dæk" };
        public static IDictionary<int, ItemGroup> All()
        {
          return new Dictionary<int, ItemGroup>
          {
            {completeGroup.ItemId, completeGroup},
            {rimGroup.ItemId, rimGroup},
            {tireGroup.ItemId, tireGroup},
          };
        }

        public static IEnumerable<Item> Ids(IEnumerable<int> itemIds)
        {
            var fixedItems = All();
            return itemIds
                .Where(fixedItems.ContainsKey)
                .Select(itemId => fixedItems[itemId]);
        }

        /// <summary>
        /// Rim plus Tire gives completeGroup, and rims alone give rimGroup. Items with neither
        /// type, or an empty sequence, throw ApplicationException. The items sequence is enumerated
        /// up to three times.
        /// </summary>
        public Item FindMatchingGroup(IEnumerable<Item> items)
        {
            var rim = items.Any(i => i is Rim);
            var tire = items.Any(i => i is Tire);
            if (rim && tire)
                return completeGroup;
            if (rim)
                return rimGroup;
            if (tire)
                return tireGroup;
            throw new System.ApplicationException("No matching group for items: " + string.Join(",", items.Select(i => i.ToString())));
        }
    }
}
