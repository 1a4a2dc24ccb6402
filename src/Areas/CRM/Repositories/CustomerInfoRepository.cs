/*
 * Reads customer data for the CRM area. Each method opens its own SqlConnection from a named
 * connection string, runs one parameterized query through Dapper, and maps the row onto a model.
 * Two methods use one database and GetCustomerDetails uses another. Failures inside the try blocks
 * are logged with the customer number through Serilog and rethrown unchanged. Credit information
 * comes from CreditInformationService instead of SQL. The class holds no state, so calls are
 * independent.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.CRM.Models;
using PaymentServices.Domain;
using PaymentServices.Models;
using Dapper;
using Serilog;

namespace CustomerShop.Domain.Areas.CRM.Repositories
{
    public class CustomerInfoRepository
    {
        public CustomerInfo GetCustomerInfo(string customerNo)
        {
            // This lookup runs outside the try, so a missing connection-string entry throws a
            // NullReferenceException without the log line.
            var connectionString = ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString;
           
            using (var connection = new SqlConnection(connectionString))
            {
                try
                {
                    // The customer number goes in as a Dapper parameter, not spliced into the SQL.
                    // First() throws InvalidOperationException when no debtor matches, which is
                    // logged and rethrown, so callers must expect an exception for unknown
                    // numbers.
                    var customerInfo = connection.Query<CustomerInfo>(
        @"
          SELECT d.[Nummer] as CustomerNo
      ,d.[Navn] as CompanyName
      ,d.[Customer Id] as CustomerId
  FROM [Lanmenex].[dbo].[EW$Debitor] d
  WHERE d.Nummer = @customerNo",
              new { customerNo }).First();

                    return customerInfo;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Failed to get customerInfo for customer {customerNo}");
                    // Plain throw keeps the original stack trace after logging.
                    throw;
                }
            }
        }

        public CustomerPurchaseTotals GetCustomerPurchaseInfo(string customerNo)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString;

            using (var connection = new SqlConnection(connectionString))
            {
                try
                {
                    // The long alias list maps the view's coded columns onto
                    // CustomerPurchaseTotals. FirstOrDefault returns null when the debtor has no
                    // totals row, so callers must check for null here, unlike in GetCustomerInfo.
                    var customerPurchaseInfo = connection.Query<CustomerPurchaseTotals>(
          @"SELECT [DebtorNo], PastYear = [PY], PastYearPieces = [PY_PCS], PastYearToDate = [PYTD], PastYearToDatePieces = [PYTD_PCS], CurrentYearToDate = [CYTD], CurrentYearToDatePieces = [CYTD_PCS], PreviousYear = [2PY], PreviousYearPieces = [2PY_PCS], PreviousYearToDate = [2PYTD], PreviousYearToDatePieces = [2PYTD_PCS] , PastYearAlloy = [1_PY], PastYearPiecesAlloy = [1_PY_PCS], PastYearToDateAlloy = [1_PYTD], PastYearToDatePiecesAlloy = [1_PYTD_PCS], CurrentYearToDateAlloy = [1_CYTD], CurrentYearToDatePiecesAlloy = [1_CYTD_PCS], PreviousYearAlloy = [1_2PY], PreviousYearPiecesAlloy = [1_2PY_PCS], PreviousYearToDateAlloy = [1_2PYTD], PreviousYearToDatePiecesAlloy = [1_2PYTD_PCS] ,	PastYearSteel = [2_PY], PastYearPiecesSteel = [2_PY_PCS], PastYearToDateSteel = [2_PYTD], PastYearToDatePiecesSteel = [2_PYTD_PCS], CurrentYearToDateSteel = [2_CYTD], CurrentYearToDatePiecesSteel = [2_CYTD_PCS], PreviousYearSteel = [2_2PY], PreviousYearPiecesSteel = [2_2PY_PCS], PreviousYearToDateSteel = [2_2PYTD], PreviousYearToDatePiecesSteel = [2_2PYTD_PCS] ,	PastYearStyle = [3_PY], PastYearPiecesStyle = [3_PY_PCS], PastYearToDateStyle = [3_PYTD], PastYearToDatePiecesStyle = [3_PYTD_PCS], CurrentYearToDateStyle = [3_CYTD], CurrentYearToDatePiecesStyle = [3_CYTD_PCS], PreviousYearStyle = [3_2PY], PreviousYearPiecesStyle = [3_2PY_PCS], PreviousYearToDateStyle = [3_2PYTD], PreviousYearToDatePiecesStyle = [3_2PYTD_PCS] ,	PastYearTyres = [4_PY], PastYearPiecesTyres = [4_PY_PCS], PastYearToDateTyres = [4_PYTD], PastYearToDatePiecesTyres = [4_PYTD_PCS], CurrentYearToDateTyres = [4_CYTD], CurrentYearToDatePiecesTyres = [4_CYTD_PCS], PreviousYearTyres = [4_2PY], PreviousYearPiecesTyres = [4_2PY_PCS], PreviousYearToDateTyres = [4_2PYTD], PreviousYearToDatePiecesTyres = [4_2PYTD_PCS] ,	PastYearProcessing = [8_PY], PastYearPiecesProcessing = [8_PY_PCS], PastYearToDateProcessing = [8_PYTD], PastYearToDatePiecesProcessing = [8_PYTD_PCS], CurrentYearToDateProcessing = [8_CYTD], CurrentYearToDatePiecesProcessing = [8_CYTD_PCS], PreviousYearProcessing = [8_2PY], PreviousYearPiecesProcessing = [8_2PY_PCS], PreviousYearToDateProcessing = [8_2PYTD], PreviousYearToDatePiecesProcessing = [8_2PYTD_PCS] 
FROM [Lanmenex].[dbo].[Lds_Debtor_BI_Totals]  WHERE DebtorNo = @customerNo",
              new { customerNo }).FirstOrDefault();

                    return customerPurchaseInfo;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Failed to get customerPurchaseInfo for customer {customerNo}");
                    throw;
                }
            }
        }
        public CustomerDetails GetCustomerDetails(string customerNo)
        {
            // Reads from a separate configured database, not the one the other two queries use.
            var connectionString = ConfigurationManager.ConnectionStrings["connection-webcache"].ConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                try
                {
                    // The stored procedure is called through EXEC text with a bound parameter.
                    // SingleOrDefault returns null for zero rows and throws for more than one, and
                    // that exception is logged and rethrown.
                    var customerDetails = connection.Query<CustomerDetails>("EXEC [r2].[DebtorInfo GetDetails] @customerNo", new { customerNo } ).SingleOrDefault();
                    return customerDetails;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Failed to get customerDetails for customer {customerNo}");
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes the numeric CustomerId from CustomerInfo, not the customer number. The service is
        /// disposed after one call, and there is no logging here, so its exceptions reach the
        /// caller unlogged.
        /// </summary>
        public CreditInformation GetCustomerCreditInformation(int customerId)
        {
            using (var creditService = new CreditInformationService())
            {
                var creditInformation = creditService.GetCreditInfo(customerId);
                return creditInformation;
            }
        }

    }
}
