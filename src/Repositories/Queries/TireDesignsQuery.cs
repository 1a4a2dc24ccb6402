/*
 * Returns the distinct design descriptions of items in cs.items whose ItemType is one of the codes
 * mapped from the given types through Item.TypeCodeMappings. The results are in alphabetical
 * order.
 */
namespace CustomerShop.Domain.Repositories.Queries
{
    using System;

    using System.Data;

    using System.Linq;

    using System.Collections.Generic;

    using Dapper;
    using Areas.Products.Repositories.Queries;
    using Areas.Products.Model;

    public class TireDesignsQuery : BaseRimQuery, IQuery<IEnumerable<string>>
    {
        private readonly int customerId;
        private readonly Type[] _types;
        private readonly int[] carIds;

        public TireDesignsQuery(IEnumerable<int> carIds, int customerId, params Type[] types)
        {
            this.customerId = customerId;
            this._types = types;
            // Copied to an array when the query is built. A null sequence throws here rather than
            // at execution.
            this.carIds = carIds.ToArray();
        }

        public IEnumerable<string> Execute(IDbConnection connection)
        {
            var sqlSelect = @"
                select distinct i.designDescription
                from cs.items i
                where ItemType in @itemTypes
                order by i.designDescription";
            // Dapper expands the sequence of type codes into the IN list. An empty sequence
            // matches no rows.
            return connection.Query<string>(sqlSelect, new { customerId, carIds, itemTypes = _types.Select(type => Item.TypeCodeMappings[type]) }, null, true).ToList();
        }
    }
}
