/*
 * Whether payment happens in store or by card; InStore is 0.
 */
namespace CustomerShop.Domain.Areas.Payment.Model
{
    public enum PaymentAction
    {
        InStore = 0,
        CardPayment = 1
    }
}
