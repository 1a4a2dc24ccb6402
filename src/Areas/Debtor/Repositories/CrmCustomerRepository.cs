/*
 * Lists the active, unblocked debtors of one salesperson whose numeric postal code falls inside an
 * inclusive range, read from the Navision debtor table. SQL aliases rename the Danish column names
 * and the chart columns to the CrmCustomer property names Dapper maps onto.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class CrmCustomerRepository
    {
        public List<CrmCustomer> ByPostalAndSales(int startPostal, int endPostal, int minSalesLatestQuarter, 
            int maxSalesLatestQuarter, string salespersonCode)
        {
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                // The range check is inclusive at both ends. For example, 2000 and 2999 keep
                // postal codes 2000 through 2999. Rows whose postal code is not numeric are
                // filtered out by isnumeric.
                var customers = conn.Query<CrmCustomer>(@"
SELECT [Nummer] as CustomerNo
      ,[Navn] as Name
      ,[Adresse] as Address      
      ,[By] as City
      ,[Telefon] as Phone
      ,[Postnr] as Zipcode
	    ,[Sælgerkode] as SalespersonCode
	    ,[ChartMonthAmount] SalesAmountQuarter
	    ,[ChartNoMonth] SalesRankingQuarter
	    ,[ChartNoYear] SalesRankingYear
      ,[Latitude]
      ,[Longitude]
  FROM [dbo].[EW$Debitor] 

  WHERE [DebtorActive] = 1 
  AND [Spærret] = 0 
  AND isnumeric([Postnr]) = 1 
  AND [Postnr] >= @startPostal 
  AND [Postnr] <= @endPostal 

  AND [Sælgerkode] = @salespersonCode", new { startPostal, endPostal, salespersonCode }).ToList();
                return customers;
            }

        }
    }
}
