/*
 * An upsale product line. Its sort position is 4, against 3 for add-on services, and its order
 * quantities run from 0 to 20.
 */
using CustomerShop.Domain.Areas.Products.Model;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Upsale.Model
{
    public class UpsaleItem : Item
    {
        public override int SortOrder
        {
            get { return 4; }
        }

        public override IEnumerable<int> OrderQuantiyOptions
        {
            get { return Enumerable.Range(0, 21).ToArray(); }
        }
    }
}
