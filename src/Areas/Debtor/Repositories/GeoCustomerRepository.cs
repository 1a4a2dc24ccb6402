/*
 * Returns the coordinates and shop name of the given customer ids from the WebCache database.
 * DebtorInfo is joined with the shop settings table, so only customers that have a row in both are
 * returned.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class GeoCustomerRepository
    {
        public List<GeoCustomer> GetByIds(string[] customerIds)
        {
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-webcache"].ConnectionString))
            {
                // Dapper expands the customerIds array into the list after "in". For example, two
                // ids become a two-value IN list.
                var customers = conn.Query<GeoCustomer>(@"
SELECT 
   info.[CustomerId]
  ,info.[Latitude]
  ,info.[Longitude]
  ,css.[Shop Name] Name
  FROM [WebCache].[r2].[DebtorInfo] info
  INNER JOIN [WebCache].[cs].[Customer Shop Settings] css
  ON info.CustomerId = css.[Customer Id]
  WHERE info.[CustomerId] in @customerIds", new { customerIds }).ToList();
                return customers;
            }

        }
    }
}
