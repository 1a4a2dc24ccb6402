/*
 * Loads every country option row for one customer with a parameterized Dapper query and returns
 * the rows as a fully built list.
 */
using CustomerShop.Domain.Areas.Delivery.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CustomerShop.Domain.Areas.Delivery.Queries
{
    public class DebtorCountryOptionsByDebtorQuery : IQuery<IEnumerable<DebtorCountryOption>>
    {
        private readonly int customerId;

        public DebtorCountryOptionsByDebtorQuery(int customerId)
        {
            // Zero and negative ids are rejected before any query runs.
            if(!(customerId > 0)) throw new ArgumentException("CustomerId must be >= 0");
            this.customerId = customerId;
        }

        public IEnumerable<DebtorCountryOption> Execute(IDbConnection connection)
        {
            var sql =
                @"select * from cs.DebtorCountryOption where customerId = @customerId";

            // ToList reads all rows now, so the result does not need the connection after Execute
            // returns.
            return connection.Query<DebtorCountryOption>(sql, new { customerId }).ToList();

        }
    }
}
