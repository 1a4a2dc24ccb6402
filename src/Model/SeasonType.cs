/*
 * Tire seasons; values are not in declaration order and Unspecified is -1, so 0 is Nordic.
 */
namespace CustomerShop.Domain.Model
{
    public enum SeasonType
    {
        Unspecified = -1,
        Nordic = 0,
        Winter = 2,
        Summer = 1,
        Allyear = 3,
        StuddedTires = 4
    }
}
