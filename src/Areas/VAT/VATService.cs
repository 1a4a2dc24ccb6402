/*
 * Completes a partial Price. Update takes a VAT rate from the item's and the customer's VAT group
 * codes. It then derives the VAT amount and the missing amount from the one amount present and
 * returns a new Price built by Price.Full. The customer group decides first: national and
 * inside-EU customers are charged by item group, and outside-EU customers are charged nothing.
 * Unknown codes throw ArgumentOutOfRangeException.
 */
using CustomerShop.Domain.Areas.VAT.Models;
using System;

namespace CustomerShop.Domain.Areas.VAT
{
    public class VATService
    {
        public Price Update(Price price, IItemVATGroupCodeProvider itemGroupCodeProvider, ICustomerVATGroupCodeProvider customerGroupCodeProvider)
        {
            // The rate is looked up even when the price is already Full, so an unknown code throws
            // in that case too.
            decimal vatPercentage = GetVATpercentage(itemGroupCodeProvider.ItemVATGroupCode,
                                                     customerGroupCodeProvider.CustomerVATGroupCode);

            decimal amountVAT;
            switch (price.State)
            {
                case PriceState.MissingPriceWithoutVAT:    // we have WithVAT but not WithoutVAT

                    // With 125 at 25 percent: VAT is 125 - 125/1.25 = 25, and the amount without
                    // VAT is 100.
                    amountVAT = CalculateVATAmountFromAmountWithVAT(price.AmountWithVAT, vatPercentage);
                    decimal amountWithoutVAT = price.AmountWithVAT - amountVAT;

                    return Price.Full(amountWithoutVAT, price.AmountWithVAT, amountVAT, vatPercentage);

                case PriceState.MissingPriceWithVAT:     // we have WithoutVAT but not WithVAT
                    // With 100 at 25 percent: VAT is 25, and the amount with VAT is 125.
                    amountVAT = CalculateVATAmountFromAmountWithoutVAT(price.AmountWithoutVAT, vatPercentage);
                    decimal amountWithVAT = price.AmountWithoutVAT + amountVAT;

                    return Price.Full(price.AmountWithoutVAT, amountWithVAT, amountVAT, vatPercentage);

                case PriceState.Full:
                    // Returned unchanged, even if its stored rate differs from the rate just
                    // looked up.
                    return price;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a whole percentage, for example 25 for 25 percent. The item code is not
        /// consulted for outside-EU customers.
        /// </summary>
        internal decimal GetVATpercentage(ItemVATGroupCode itemVATGroupCode, CustomerVATGroupCode customerVATGroupCode)
        {
            switch (customerVATGroupCode)
            {
                case CustomerVATGroupCode.National:
                case CustomerVATGroupCode.InsideEU:
                    switch (itemVATGroupCode)
                    {
                        case ItemVATGroupCode.Regular:
                            return 25;
                        case ItemVATGroupCode.Free:
                            return 0;
                        case ItemVATGroupCode.Reduced:
                            return 7.5m;
                        default:
                            throw new ArgumentOutOfRangeException("itemVATGroupCode", itemVATGroupCode, null);
                    }
                case CustomerVATGroupCode.OutsideEU:
                    return 0;
                default:
                    throw new ArgumentOutOfRangeException("customerVATGroupCode", customerVATGroupCode, null);
            }
        }

        internal decimal CalculateVATAmountFromAmountWithoutVAT(decimal amountWithoutVAT, decimal vatPercentage)
        {
            // Rounds to two decimals with Math.Round's default to-even rule. For example, 10.10 at
            // 7.5 percent gives 0.7575, which rounds to 0.76.
            return Math.Round((amountWithoutVAT/100)*vatPercentage, 2);
        }

        internal decimal CalculateVATAmountFromAmountWithVAT(decimal amountWithVAT, decimal vatPercentage)
        {
            // The amount without VAT is the amount with VAT minus this rounded VAT, so the parts
            // always add up exactly. For example, 99.99 at 25 percent gives 99.99/1.25 = 79.992,
            // so VAT is 20.00 and the amount without VAT is 79.99.
            return Math.Round(amountWithVAT - (amountWithVAT/(decimal.One + (vatPercentage/100))), 2);
        }
    }
}
