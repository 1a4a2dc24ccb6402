/*
 * Payment request states; value gaps separate the creation, dispute and approval codes.
 */
namespace CustomerShop.Domain.Areas.OrderEvaluation.Model 
{
    public enum PaymentRequestStatus
    {
        Created = 0,
        Sent = 1,
        DisputedNoResponse = 50,
        DisputedResponse = 51,
        Approved = 100,
    }
}
