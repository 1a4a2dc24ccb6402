/*
 * Finds the newest payment attempt for a numeric order id.
 */
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Payment.Queries
{
    public class LatestPaymentByNumericOrderIdQuery : IQuery<CreditcardPayment>
    {
        private readonly int numericOrderId;

        public LatestPaymentByNumericOrderIdQuery(int numericOrderId)
        {
            this.numericOrderId = numericOrderId;
        }

        public CreditcardPayment Execute(IDbConnection connection)
        {
            // Sorting by created descending with top 1 picks the latest attempt; the result is
            // null when the order has none.
            return connection.Query<CreditcardPayment>("select top 1 * from cs.CreditcardPayments where NumericOrderId=@numericOrderId order by created desc", new { numericOrderId }).FirstOrDefault();
        }
    }
}
