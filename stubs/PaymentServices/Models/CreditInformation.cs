// Replaces PaymentServices.Models.CreditInformation, the credit information of a customer.
namespace PaymentServices.Models
{
    public class CreditInformation
    {
        public int CustomerId { get; set; }
    }
}
