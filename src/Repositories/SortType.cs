/*
 * Sort orders; StockPrice is the first member, so 0 and the default.
 */
namespace CustomerShop.Domain.Repositories
{
    public enum SortType
    {
        StockPrice,
        Alpha,
        Price,
        Quality,
        Stock
    }
}
