using System;
using System.Globalization;

namespace CustomerShop.Domain.Areas.Debtor.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Lower-cases the host. When the second label contains "drabelix", only the first label (the
        /// subdomain) is kept, e.g. "shop.drabelix.dk" gives "shop". The result is converted from
        /// punycode to Unicode.
        /// </summary>
        public static string ShopDomainFragment(this Uri url)
        {
            var returnValue = url.Host.ToLowerInvariant();
            var split = url.Host.ToLowerInvariant().Split('.');
            if (split.Length > 1 && split[1].Contains("drabelix"))
                returnValue = split[0];

            return new IdnMapping().GetUnicode(returnValue);
        }
    }
}
