/*
 * Order stages from basket through approvals to transfer or cancellation, with 0 meaning unset.
 */
namespace CustomerShop.Domain.Areas.Basket.Model
{
    public enum OrderStatus
    {
        Undefined = 0,
        Basket = 1,
        OrderApproved = 2,
        ApprovalMessageSentToCustomer = 3,
        CustomerApproved = 4,
        ApprovalMessageSentToDebtor = 5,
        ApprovedByDebtor = 6,
        TransferredToNavision = 7,
        CancelledByDebtor = 8
    }
}
