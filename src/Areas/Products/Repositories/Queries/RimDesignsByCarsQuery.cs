/*
 * Lists, sorted and without duplicates, the design descriptions of rim and steel rim items linked
 * to any of the given cars, leaving out float-fixing items.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Debtor.Model;

namespace CustomerShop.Domain.Areas.Products.Repositories.Queries
{
    public class RimDesignsByCarsQuery : BaseRimQuery, IQuery<IEnumerable<string>>
    {
        private readonly int customerId;
        private readonly int[] carIds;

        public RimDesignsByCarsQuery(IEnumerable<int> carIds, int customerId)
        {
            this.customerId = customerId;
            // Copying to an array fixes the car list at construction and gives Dapper a list to
            // expand for the IN clause.
            this.carIds = carIds.ToArray();
        }

        public IEnumerable<string> Execute(IDbConnection connection)
        {
            var query = @"
                select distinct i.designDescription
                from cs.items i
                inner join inventory.CarItemCombinations ci on i.itemid = ci.itemid
                where IsFloatFixing = 0
                and carid in @carIds
                and ItemType in @itemTypes
                order by i.designDescription";

            // The type codes come from Item.TypeCodeMappings for Rim and SteelRim; no price join
            // is made, so designs are listed whether or not the customer has prices.
            return connection.Query<string>(query, 
                new { customerId,
                      carIds,
                      itemTypes = new[] { Item.TypeCodeMappings[typeof(Rim)], Item.TypeCodeMappings[typeof(SteelRim)] }
                },
                buffered: true
            ).ToList();
        }
    }
}
