/*
 * Basic customer identity, filled by GetCustomerInfo through the column aliases in its query.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class CustomerInfo
    {
        public string CustomerNo { get; set; }
        public int CustomerId { get; set; }
        public string CompanyName { get; set; }
        public string SalespersonCode { get; set; }
    }
}
