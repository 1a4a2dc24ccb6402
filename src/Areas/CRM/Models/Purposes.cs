/*
 * Visit purpose codes with explicit, non-sequential values; Na is 0 and therefore the default.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
    public enum Purposes
    {
        Na = 0,
        Education = 8,
        Exhibit = 17,
        Sales = 30,
        MorningMeeting = 35,
        Counselling = 41,
        Fair = 50,
        ConstructionSite = 53,
        Advice = 60,
        Other = 99
    }
}
