/*
 * A price that starts with one amount known and is completed later. WithoutVAT and WithVAT create
 * partial prices, and VATService.Update builds the complete one through Full. Each getter throws
 * ApplicationException when its value has not been set. State tells the service which amount is
 * missing, so it can pick the calculation.
 */
using System;

namespace CustomerShop.Domain.Areas.VAT.Models
{
    public class Price
    {
        /// <summary>
        /// Null means not yet calculated. Only the factories below set these fields, so an instance
        /// does not change after creation.
        /// </summary>
        private decimal? amountWithoutVAT;
        private decimal? amountWithVAT;
        private decimal? amountVAT;
        private decimal? vatPercentage;

        public decimal AmountWithoutVAT
        {
            get
            {
                if (!amountWithoutVAT.HasValue)
                    throw new ApplicationException("Tried to access uncalculated value");
                return amountWithoutVAT.Value;
            }
        }

        public decimal AmountWithVAT
        {
            get
            {
                if (!amountWithVAT.HasValue)
                    throw new ApplicationException("Tried to access uncalculated value");
                return amountWithVAT.Value;
            }
        }

        public decimal AmountVAT
        {
            get
            {
                if (!amountVAT.HasValue)
                    throw new ApplicationException("Tried to access uncalculated value");
                return amountVAT.Value;
            }
        }

        public decimal VATPercentage
        {
            get
            {
                if (!vatPercentage.HasValue)
                    throw new ApplicationException("Tried to access uncalculated value");
                return vatPercentage.Value;
            }
        }

        /// <summary>
        /// A price from WithVAT reports MissingPriceWithoutVAT, and one from WithoutVAT reports
        /// MissingPriceWithVAT. A Price with neither amount also reports MissingPriceWithoutVAT.
        /// Full needs only both amounts, not the VAT fields.
        /// </summary>
        public PriceState State
        {
            get
            {
                if (!amountWithoutVAT.HasValue)
                    return PriceState.MissingPriceWithoutVAT;
                if (!amountWithVAT.HasValue)
                    return PriceState.MissingPriceWithVAT;
                return PriceState.Full;
            }
        }

        public static Price WithoutVAT(decimal amount)
        {
            return new Price { amountWithoutVAT = amount };
        }

        public static Price WithVAT(decimal amount)
        {
            return new Price { amountWithVAT = amount };
        }

        /// <summary>
        /// Values are stored as given; nothing checks that they agree with each other.
        /// </summary>
        public static Price Full(decimal priceWithoutVAT, decimal priceWithVAT, decimal vatAmount, decimal vatPercentage)
        {
            return new Price
            {
                amountWithoutVAT = priceWithoutVAT,
                amountWithVAT = priceWithVAT,
                amountVAT = vatAmount,
                vatPercentage = vatPercentage
            };
        }
    }
}
