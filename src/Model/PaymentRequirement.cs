/*
 * Whether payment is none, forced or optional; NoPayment is 0.
 */
namespace CustomerShop.Domain.Model
{
    public enum PaymentRequirement
    {
        NoPayment = 0,
        ForcedPayment = 1,
        OptionalPayment = 2
    }
}
