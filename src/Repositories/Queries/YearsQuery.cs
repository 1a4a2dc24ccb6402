/*
 * Returns the model years for a brand and series, newest first, optionally limited to cars
 * combined with one rim item. Execute runs a single aggregate query, falls back to the current UTC
 * year for null or zero bounds, and expands the bounds into a year list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace CustomerShop.Domain.Repositories.Queries
{
    public class YearsQuery : IQuery<IEnumerable<int>>
    {
        private readonly string brand;
        private readonly string series;
        /// <summary>
        /// A value above zero adds the inner join on the item combinations; zero or less skips the
        /// join.
        /// </summary>
        public int RimId { get; set; }
        public bool StandardProgram
        {
            get
            {
                return standardProgram;
            }
            set
            {
                standardProgram = value;
            }
        }

        /// <summary>
        /// When true, only rows with standardprogram 1 match; when false, rows with 0 match as
        /// well.
        /// </summary>
        private bool standardProgram = true;

        public YearsQuery(string brand, string series)
        {
            this.brand = brand;
            this.series = series;
        }

        public IEnumerable<int> Execute(IDbConnection connection)
        {
            var sql = @"
                select min(yearbegin) as YearBegin, max(yearend) as YearEnd, min(yearend) as YearEndInfinite, null as test
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram) 
                and CatalogueId = 1 
                and brand = @brand
                and series = @series";

            dynamic years = connection.Query(sql, new { brand = brand, series = series, standardProgram = standardProgram, rimid = RimId }).First();
            if (years == null) return Enumerable.Empty<int>();

            int fromYear = years.YearBegin != null && years.YearBegin > 0 ? years.YearBegin : DateTime.UtcNow.Year;
            int toYear = years.YearEnd != null && years.YearEnd > 0 ? years.YearEnd : DateTime.UtcNow.Year;

            // A zero minimum end year is treated as open-ended, so the range runs to the current
            // UTC year.
            if (years.YearEndInfinite != null && years.YearEndInfinite == 0)
                toYear = DateTime.UtcNow.Year;

            // Keeps the Range count at least one.
            if (toYear < fromYear) toYear = fromYear;

            // For example, fromYear 5 and toYear 7 give a count of 3 and yield 7, 6, 5.
            return Enumerable.Range(fromYear, toYear - fromYear + 1).Reverse();
        }
    }
}
