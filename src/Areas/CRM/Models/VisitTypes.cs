/*
 * Visit type codes with explicit values; Na is 0 and so the default.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
    public enum VisitTypes
    {
        Na = 0,
        Scheduled = 8,
        Unscheduled = 17,
        Phone = 30
    }
}
