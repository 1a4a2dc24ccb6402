/*
 * Decides whether a car should get a PCD warning. A SQL query looks at catalogue-1 cars whose PCD
 * is not '0 x 0' and that pass a year filter, groups them by brand, series and EditionAggregated,
 * and keeps the groups with more than one distinct PCD. It returns the ids of every car in those
 * groups as a set. PCDWarningService builds the query from the car's years and an optional year
 * hint, runs it through CarRepository, and checks whether the car's own id is in the set. The
 * query also gives a cache key built from all three inputs and a one-hour MaxAge.
 */
namespace CustomerShop.Domain.Areas.PCDWarning
{
    using System.Linq;
    using CustomerShop.Domain.Model;
    using CustomerShop.Domain.Repositories;
    using CustomerShop.Domain.Repositories.Queries;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.Caching;
    using Dapper;

    internal class CarsWithMultiplePCDsQuery : IQuery<HashSet<int>>, ICachable<HashSet<int>>
    {
        private readonly int carYearBegin;
        private readonly int carYearEnd;
        private readonly int? yearHint;

        public CarsWithMultiplePCDsQuery(int carYearBegin, int carYearEnd, int? yearHint)
        {
            this.carYearBegin = carYearBegin;
            this.carYearEnd = carYearEnd;
            this.yearHint = yearHint;
        }

        public HashSet<int> Execute(IDbConnection connection)
        {
            // A zero in a year parameter or column means no bound on that side. With a positive
            // hint H, the second branch keeps rows that begin by H-1 and end in H or later, or
            // have no end. For example, H=2010 keeps a row running 2008–2012 or 2009–0. The final
            // select joins back to all of cs.cars on the group columns, so it is not limited by
            // catalogue or year. The temp table is dropped at the end of the batch.
            const string sql = @"
                --declare  @carYearBegin int = 2000
                --declare  @carYearEnd int = 2001

                select brand, series, EditionAggregated
                INTO #pcdDoubles
                from cs.cars 
                where pcd != '0 x 0' and CatalogueID = 1 

                and     (
                            ((@carYearBegin = 0 or @carYearBegin > yearbegin or yearbegin = 0) and (@carYearEnd = 0 or @carYearEnd <= yearend or yearend = 0)) or
                            (@yearHint <= 0 or (yearbegin <= @yearHint-1 and (yearend >= @yearHint or yearend = 0)))
                        )

                group by brand, series, EditionAggregated
                having count(distinct pcd) > 1
                order by brand, series, EditionAggregated

                select carid from cs.cars c
                inner join #pcdDoubles t on (c.brand = t.brand and c.series = t.series and c.EditionAggregated = t.EditionAggregated)

                drop table #pcdDoubles
            ";

            // A missing hint is sent as 0. Duplicate car ids from the join collapse in the
            // HashSet, and the result is fully read before Execute returns.
            return new HashSet<int>(connection.Query<int>(sql, new { carYearBegin, carYearEnd, yearHint = (yearHint ?? 0) }));
        }


        /// <summary>
        /// The year hint is part of the key, since it changes which cars are selected.
        /// </summary>
        public string CacheKey { get { return "pcd-cars-" + carYearBegin + "-" + carYearEnd + "-" + yearHint; } }
        public TimeSpan MaxAge { get { return TimeSpan.FromHours(1); } }
    }

    public class PCDWarningService
    {
        public bool ShouldWarn(Car car, int? yearHint = null)
        {
            IEnumerable<int> carIdsWithPcdDuplicates;
            using (var repo = new CarRepository())
            {
                // Missing car years are passed as 0, which the SQL treats as unbounded. The
                // query's result is already built when the repository is disposed.
                carIdsWithPcdDuplicates = repo.Query(new CarsWithMultiplePCDsQuery(car.YearBegin ?? 0, car.YearEnd ?? 0, yearHint));
            }
            
            // The runtime value is a HashSet, so Contains becomes a hash lookup rather than a
            // scan.
            return carIdsWithPcdDuplicates.Contains(car.CarId);
        }
    }
}
