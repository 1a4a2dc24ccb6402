/*
 * Market segments with explicit values; Undefined is 0 and so the default.
 */
namespace CustomerShop.Domain.Model 
{
    public enum MarketSegmentType
    {
        Undefined = 0,
        Premium = 1,
        Fashion = 2,
        Economy = 3
    }
}
