/*
 * Holds a customer's contact, billing and credit terms as read by
 * CustomerInfoRepository.GetCustomerDetails. Dapper maps the stored procedure's columns to these
 * properties by name, so a renamed property keeps its default value instead of failing.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class CustomerDetails
    {
        public string DebtorNo { get; set; }
        public string OrganizationNo { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string BillingRecipientDebtorNo { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public decimal AccountCreditMax { get; set; }
        public decimal RemainingPayment { get; set; }
        public string InterestConditionsDescription { get; set; }
        public string DeliveryMethodCode { get; set; }
        public string PaymentConditionsCode { get; set; }
        public bool IsReferenceRequired { get; set; }

    }
}
