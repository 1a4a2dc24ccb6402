/*
 * Pairs the chosen payment option with its card payment record.
 */
namespace CustomerShop.Domain.Areas.Payment.Model
{
    public class CompletePayment
    {
        public PaymentOption PaymentOption { get; set; }

        public CreditcardPayment CreditcardPayment { get; set; }
    }
}
