/*
 * Fetches a customer's year-to-date sales comparison by stored procedure, opening and closing one
 * connection per call.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.CRM.Models;
using Dapper;

namespace CustomerShop.Domain.Areas.CRM.Repositories
{
  public class NavSalesRepository

  {
    public CustomerSalesStat GetCustomerSalesStat(string customerNo)
    {
      var connectionString = ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString;
      using (var connection = new SqlConnection(connectionString))
      {
        // The anonymous object's member name cu_no must match the procedure's parameter name.
        // First() throws when the procedure returns no row, and nothing here catches or logs it.
        var customerSalesStat = connection.Query<CustomerSalesStat>("[cs].[Customer Sales Stat - Get]",
          new { cu_no = customerNo }, commandType: CommandType.StoredProcedure).First();

        return customerSalesStat;
      }
    }
  }
}
