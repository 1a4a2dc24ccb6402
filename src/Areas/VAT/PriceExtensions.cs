/*
 * Turns a completed Price into the amount the shop shows, with or without VAT according to the
 * shop setting, and formats it.
 */
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.VAT.Models;
using System.Globalization;

namespace CustomerShop.Domain.Areas.VAT
{
    public static class PriceExtensions
    {
        public static decimal DisplayPrice(this Price price, ShopSetting setting)
        {
            // A partial price is refused here, so callers must pass it through VATService.Update
            // first.
            if (price.State != PriceState.Full)
                throw new System.ApplicationException("Price must be updated by VATService before display");
            return setting.PricesIncludeVAT ? price.AmountWithVAT : price.AmountWithoutVAT;
        }

        public static string DisplayPriceString(this Price price, ShopSetting setting)
        {
            // Uses Danish grouping and decimal marks, so 1234.5 becomes "1.234,50".
            return DisplayPrice(price, setting).ToString("#,##0.00", new CultureInfo("da-DK"));
        }
    }
}
