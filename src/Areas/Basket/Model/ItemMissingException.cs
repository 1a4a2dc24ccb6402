/*
 * Reports missing items with their ids comma-joined in the message, so ids 3 and 7 give "itemids:
 * '3,7'".
 */
using System.Collections.Generic;

namespace CustomerShop.Domain.Areas.Basket.Model
{
    public class ItemMissingException : System.ApplicationException
    {
        public ItemMissingException(IEnumerable<int> missingItems) : base(string.Format("Missing items, itemids: '{0}'", string.Join(",", missingItems))) {

		}
    }
}
