/*
 * Fetches items with one design description, joined to one customer's prices, as Tire objects; the
 * constructor stores both filters and Execute applies them on the given connection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Products.Model;
using Dapper;

namespace CustomerShop.Domain.Repositories.Queries
{
    public class TiresByDesignQuery : IQuery<IEnumerable<Tire>>
    {
        private readonly string designDescription;
        private readonly int customerId;


        public TiresByDesignQuery(string designDescription, int customerId)
        {
            this.designDescription = designDescription;
            this.customerId = customerId;
        }

        public IEnumerable<Tire> Execute(IDbConnection connection)
        {
            var sql = @"
                select * from cs.items i
                inner join [price].CustomerPrices (@customerId) cp on cp.itemId = i.itemId
                and ItemType = 4
                and i.DesignDescription = @designDescription";

            return
                connection.Query<Tire>(sql, new {customerId, designDescription})
                    .ToList();
        }
    }
}
