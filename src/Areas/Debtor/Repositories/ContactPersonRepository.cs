/*
 * Reads the contact persons of one customer number by calling a stored procedure on the
 * "connection-navision" database. Dapper maps each returned row to a DebtorContact, and the
 * connection lasts only for this one call.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class ContactPersonRepository
    {
        public List<DebtorContact> ContactListByCustomer(string customerNo)
        {
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                // The anonymous object becomes the procedure parameter @customerNo. ToList reads
                // every row before the connection is disposed.
                var contacts = conn.Query<DebtorContact>("cs.[Customer Contact Persons - Get]", new {customerNo}, commandType: CommandType.StoredProcedure).ToList();
                return contacts;
            }
        }
    }
}
