/*
 * Setting that stores which tab is shown first, serialized as JSON.
 */
using CustomerShop.Domain.Areas.Setup.Model;
using Newtonsoft.Json;

namespace CustomerShop.Domain.Areas.FeaturedProducts.Model {
    public class InitialViewSetting : ISetting
    {
        [JsonProperty]
        public InitialTabType InitialTab { get; set; }
    }
}
