/*
 * Finds the newest payment attempt for an order's Guid id.
 */
using System;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Payment.Queries
{
    public class LatestPaymentQuery : IQuery<CreditcardPayment>
    {
        private readonly Guid orderId;

        public LatestPaymentQuery(Guid orderId)
        {
            this.orderId = orderId;
        }

        public CreditcardPayment Execute(IDbConnection connection)
        {
            // Same ordering as the numeric lookup; the result is null when no row matches.
            return connection.Query<CreditcardPayment>("select top 1 * from cs.CreditcardPayments where orderId=@orderId order by created desc", new { orderId }).FirstOrDefault();
        }
    }
}
