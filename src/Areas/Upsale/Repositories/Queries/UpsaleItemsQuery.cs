/*
 * Loads the items of ItemType 6 together with this customer's prices. The inner join to the
 * CustomerPrices table function drops any such item that has no price row for the customer.
 */
using CustomerShop.Domain.Areas.Upsale.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using System.Collections.Generic;
using System.Data;

namespace CustomerShop.Domain.Areas.Upsale.Repositories.Queries
{
    public class UpsaleItemsQuery : IQuery<IEnumerable<UpsaleItem>>
    {
        private readonly int customerId;
        public UpsaleItemsQuery(int customerId)
        {
            this.customerId = customerId;
        }

        public IEnumerable<UpsaleItem> Execute(IDbConnection connection)
        {
            const string sql = @"
                    select * from cs.items i
                    inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                    where (ItemType = 6)
                ";
            // customerId is passed as a parameter to the table function. Dapper maps columns from
            // both sources onto UpsaleItem by name.
            return connection.Query<UpsaleItem>(sql, new { customerId });
        }
    }
}
