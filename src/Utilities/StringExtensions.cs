namespace CustomerShop.Domain.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Lowers the first letter: "SteelRim" gives "steelRim".
        /// </summary>
        public static string Camelcase(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
