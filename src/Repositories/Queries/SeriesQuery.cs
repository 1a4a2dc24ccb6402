/*
 * Query object that returns the distinct series of a brand in catalogue 1, optionally limited to
 * cars combined with a given rim; NullQuery does nothing.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Repositories.Queries
{
    public class SeriesQuery : IQuery<IEnumerable<string>>
    {
        private readonly string brand;
        public bool StandardProgram { get; set; }

        public SeriesQuery(string brand)
        {
            this.brand = brand;
            StandardProgram = true;
        }

        public int RimId { get; set; }

        public IEnumerable<string> Execute(IDbConnection connection)
        {
            // The join is added only when RimId > 0. With StandardProgram true, which is the
            // default, only standard-program rows match, and false also admits the others.
            var sql = @"
                select distinct series 
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram) 
                and CatalogueId = 1 
                and brand = @brand
                order by series";

            // ToList runs the query fully while the connection is in hand.
            return connection.Query<string>(sql, new { brand, standardProgram = StandardProgram, rimId = RimId }).ToList();
        }
    }

    public class NullQuery : IQuery
    {
        public void Execute(IDbConnection connection)
        {
        }
    }
}
