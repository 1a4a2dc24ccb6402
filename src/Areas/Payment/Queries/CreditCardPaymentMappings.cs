using System.Data.Linq.Mapping;
using CustomerShop.Domain.Areas.Payment.Model;
using DapperExtensions.Mapper;

namespace CustomerShop.Domain.Areas.Payment.Queries
{
    /// <summary>
    /// DapperExtensions mapping of CreditcardPayment onto cs.CreditcardPayments.
    /// </summary>
    sealed class CreditCardPaymentMappings : ClassMapper<CreditcardPayment>
    {
        public CreditCardPaymentMappings()
        {
            Schema("cs");
            Table("CreditcardPayments");
            // Marked as ignored before AutoMap, which maps the properties that are left, so the
            // prefix gets no column.
            Map(i => CreditcardPayment.OrderPrefix).Ignore();
            AutoMap();
        }
    }
}
