/*
 * Debtor card payment choices: which gateway is used, which cards are accepted and who pays the
 * fee; 0 is each enum's default.
 */
namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public enum CardPaymentGatewayChoice
    {
        Shared = 0,
        Own = 1,
        Foreign = 2,
    }

    public enum CardsAllowedChoice
    {
        National = 0,
        LocalInternational = 1,
        ForeignInternational = 2,
    }

    public enum PaymentFeeChoice
    {
        PaidByCustomer = 0,
        PaidByDealer = 1,
    }
}
