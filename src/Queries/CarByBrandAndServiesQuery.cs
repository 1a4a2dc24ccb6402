/*
 * Loads the cars of one brand in catalogue 1 whose series, model or edition contain every
 * space-separated word of the given series text, ordered by car id, with results cacheable for ten
 * minutes under a key built from both inputs.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Queries
{
    public class CarByBrandAndServiesQuery : IQuery<IEnumerable<Car>>, ICachable<IEnumerable<Car>>
    {
        private readonly string brand;
        private readonly string series;

        public CarByBrandAndServiesQuery(string brand, string series)
        {
            this.brand = brand;
            this.series = series;
        }

        public IEnumerable<Car> Execute(IDbConnection connection)
        {

            // Each word becomes its own AND clause with a numbered parameter, so "golf plus" needs
            // "%golf%" and "%plus%"; a doubled space yields an empty word whose "%%" matches any
            // non-null column.
            var parts = series.Split(new[] { ' ' });
            var filters = parts.Select((part, index) =>
                                       string.Format(" and (series like @part{0} or model like @part{0} or edition like @part{0})", index));

            var parameters = new DynamicParameters(new { brand });
            for (var index = 0; index < parts.Length; index++)
                parameters.Add("part" + index, "%" + parts[index] + "%");

            const string query = @"
                select * 
                from cs.Cars 
                where brand = @brand
                {0}
                and CatalogueID = 1
                order by carid";

            // Only parameter names are formatted into the SQL; the word values travel as
            // parameters.
            return
                connection.Query<Car>(string.Format(query, string.Join("\n", filters)), parameters)
                    .ToList();
        }

        public string CacheKey
        {
            get { return "cars-by-series:" + brand + ":" + series; }
        }

        public System.TimeSpan MaxAge
        {
            get { return System.TimeSpan.FromMinutes(10); }
        }
    }
}
