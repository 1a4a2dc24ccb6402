/*
 * Writes the authorization reply of one payment attempt back to its row.
 */
using System.Data;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using Dapper;
using Serilog;

namespace CustomerShop.Domain.Areas.Payment.Queries
{
    public class UpdateCreditcardPaymentQuery : IQuery
    {
        private readonly CreditcardPayment _creditcard;
        private readonly int IsSuccess;

        public UpdateCreditcardPaymentQuery(CreditcardPayment creditcard)
        {
            _creditcard = creditcard;
            // The ?? binds tighter than ?:, so a null IsSuccess is stored as 0. The value is taken
            // at construction, while the other fields are read when Execute runs.
            IsSuccess = creditcard.IsSuccess ?? false ? 1 : 0;
        }

        public void Execute(IDbConnection connection)
        {
            // Only the Auth fields, IsSuccess, Error, TransactionId and ActionCode change. The
            // Callback fields, UserError and the request fields are left as they are.
            const string query = @"
UPDATE [cs].[CreditcardPayments]
 SET [IsSuccess] = @IsSuccess
  ,[AuthReceived] = @AuthReceived
  ,[AuthHostIP] = @AuthHostIP
  ,[Error] = @ErrorMessage
  ,[AuthAmount] = @AuthAmount
  ,[AuthCurrency] = @AuthCurrency
  ,[AuthCardType] = @AuthCardType
  ,[AuthMac] = @AuthMac
  ,[TransactionId] = @TransactionId
  ,[ActionCode] = @ActionCode
 WHERE [CreditcardPaymentId] = @CreditcardPaymentId";

            // Error is bound under the name ErrorMessage to match the SQL. An id with no row
            // changes nothing and raises no error.
            connection.Execute(query, new
            {
                IsSuccess,
                _creditcard.AuthReceived,
                _creditcard.AuthHostIP,
                ErrorMessage = _creditcard.Error,
                _creditcard.AuthAmount,
                _creditcard.AuthCurrency,
                _creditcard.AuthCardType,
                _creditcard.AuthMac,
                _creditcard.TransactionId,
                _creditcard.ActionCode,
                _creditcard.CreditcardPaymentId
            });
        }
    }
}
