/*
 * Search mode choice; AdvancedSearch is 0 and so the default.
 */
namespace CustomerShop.Domain.Areas.SearchMode
{
    public enum Mode
    {
        AdvancedSearch = 0,
        SimpleSearch = 1,
        SwitchOnIP = 2
    }
}
