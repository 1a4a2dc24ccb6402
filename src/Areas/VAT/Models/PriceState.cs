/*
 * Whether a price lacks its without-VAT or with-VAT form, or is full.
 */
namespace CustomerShop.Domain.Areas.VAT.Models
{
    public enum PriceState
    {
        MissingPriceWithoutVAT,
        MissingPriceWithVAT,
        Full
    }
}
