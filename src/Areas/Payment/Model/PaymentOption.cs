/*
 * A payment method offered to the customer, with its display order, fee and logos.
 */
using System;
using System.Collections.Generic;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.Payment.Model
{
    public class PaymentOption
    {
        public PaymentOptionType PaymentId { get; set; }

        public string PaymentAction { get; set; }

        public string PaymentName { get; set; }

        public string PaymentLogo { get; set; }

        public int PaymentOrder { get; set; }

        public Amount PaymentFee { get; set; }

        /// <summary>
        /// Splits "a,b" into "a" and "b", with no trimming; a null PaymentLogo throws.
        /// </summary>
        public IEnumerable<string> PaymentLogos()
        {
            return PaymentLogo.Split(',');
        }

        public override string ToString()
        {
            // Type name followed by the PaymentId value.
            return base.ToString() + " " + PaymentId;
        }
    }
}
