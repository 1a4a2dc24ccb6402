/*
 * A per-customer setting saved and loaded through SetupManager.
 */
using CustomerShop.Domain.Areas.Setup.Model;

namespace CustomerShop.Domain.Areas.SearchMode
{
    public class SearchModeSetting : ISetting
    {
        public Mode StartWith { get; set; }
        public bool EnableAdvancedSearch { get; set; }
        public bool EnableSimpleSearch { get; set; }

        /// <summary>
        /// SetupManager.Get returns these values when nothing is stored: advanced search on, simple
        /// search off, starting in advanced mode.
        /// </summary>
        public SearchModeSetting()
        {
            EnableSimpleSearch = false;
            EnableAdvancedSearch = true;
            StartWith = Mode.AdvancedSearch;
        }
    }
}
