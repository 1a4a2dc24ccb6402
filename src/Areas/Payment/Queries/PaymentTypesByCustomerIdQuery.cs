/*
 * Reads a customer's available payment options from the stored procedure cs.[PaymentOptions Get].
 * The order amount is sent multiplied by 100 (149.95 becomes 14995.00), and the rows are read into
 * a list before Execute returns.
 */
namespace CustomerShop.Domain.Areas.Payment.Queries
{
    using Model;
    using Repositories.Queries;
    using System.Collections.Generic;
    using Dapper;
    using System.Data;
    using System.Linq;

    public class PaymentTypesByCustomerIdQuery : IQuery<IEnumerable<PaymentOption>>
    {

        private readonly int _customerId;
        private readonly decimal _orderAmount;

        public PaymentTypesByCustomerIdQuery(int customerId, decimal orderAmount)
        {
            _customerId = customerId;
            _orderAmount = orderAmount;
        }

        public IEnumerable<PaymentOption> Execute(IDbConnection connection)
        {
            return connection.Query<PaymentOption>("cs.[PaymentOptions Get]", new { CustomerID = _customerId, OrderAmount = _orderAmount * 100 }, null, true, null, CommandType.StoredProcedure).ToList();
        }
    }
}
