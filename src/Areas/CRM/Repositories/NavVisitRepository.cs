/*
 * Loads CRM visit rows by stored procedure, either all of them or those for one line id. Each call
 * opens its own connection and returns a materialized list, so the results stay usable after the
 * connection is disposed. An empty result gives an empty list, not null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.CRM.Models;
using Dapper;

namespace CustomerShop.Domain.Areas.CRM.Repositories
{
    public class NavVisitRepository
    {
        public List<Visit> GetAll()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                // The procedure takes no parameters, so null is passed for the parameter object.
                var visits = connection.Query<Visit>("cs.[Customer Shop CRM Visits - Get]", null, commandType: CommandType.StoredProcedure).ToList();
                return visits;
            }
        }
        public List<Visit> GetAllFromLineId(object lineId)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                // lineId is passed as an object, so Dapper picks the SQL parameter type from its
                // runtime type.
                var visits = connection.Query<Visit>("cs.[Customer Shop CRM Visits - GetFromLineId]", new { lineId = lineId }, commandType: CommandType.StoredProcedure).ToList();
                return visits;
            }
        }
    }
}
