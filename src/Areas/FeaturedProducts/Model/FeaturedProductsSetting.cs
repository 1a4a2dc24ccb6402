/*
 * Holds a set of featured item ids as a setting that is serialized through its private set. The
 * set is only created by the first Add, so until then Products yields an empty sequence and Remove
 * does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.Setup.Model;
using Newtonsoft.Json;

namespace CustomerShop.Domain.Areas.FeaturedProducts.Model {
    public class FeaturedProductsSetting : ISetting {

        [JsonProperty]
        private HashSet<int> products;

        [JsonIgnore]
        public IEnumerable<int> Products {
            get { return products ?? Enumerable.Empty<int>(); }
        }

        public void Add(int itemId) {
            products = products ?? new HashSet<int>();
            products.Add(itemId);
        }

        public void Remove(int itemId) {
            products?.Remove(itemId);
        }
    }
}
