/*
 * Formats a decimal as money, with a thousands separator and exactly two decimals, using Danish
 * separators.
 */
using System.Globalization;

namespace CustomerShop.Domain.Utilities
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Danish money format: 1234.5 gives "1.234,50".
        /// </summary>
        public static string MoneyString(this decimal amount)
        {
            return amount.ToString("#,##0.00", new CultureInfo("da-DK"));
        }
    }
}
