/*
 * Dapper queries against cs.Cars, each an object whose constructor and properties supply the SQL
 * parameters. Execute runs on a connection the caller opens and owns, and the rows are read into a
 * list straight away. In the brand, edition and model queries a positive RimId adds an inner join
 * to inventory.CarItemCombinations, keeping only cars linked to that item. StandardProgram set to
 * true keeps only standard-program rows, and false also admits the others. The edition queries
 * split slash-separated EditionAggregated values into one result per part.
 */
namespace CustomerShop.Domain.Repositories.Queries
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Dapper;
    using Model;

    public class AllCarsQuery : IQuery<IEnumerable<Car>>
    {
        public IEnumerable<Car> Execute(IDbConnection connection)
        {
            var sqlSelect = @"select distinct brand, series 
                from cs.cars 
                where [StandardProgram] = 1
                order by brand, series";
            // Runs with no parameters and a buffered result, so all rows are read before the list
            // is built.
            return connection.Query<Car>(sqlSelect, (object)null, null, true).ToList();
        }
    }

    public class BrandsQuery : IQuery<IEnumerable<string>>, ICachable<IEnumerable<string>>
    {
        public int RimId { get; set; }
        private bool standardProgram = true;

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

        public IEnumerable<string> Execute(IDbConnection connection)
        {
            // The optional join text ends in a space so that the following where clause still
            // parses when the join is included.
            var sqlSelect = @"
                select distinct brand 
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram)
                and CatalogueID = 1
                order by brand";
            return connection.Query<string>(sqlSelect, new { standardProgram = StandardProgram, rimid = RimId }, null, true).ToList();
        }

        /// <summary>
        /// RimId and the flag are both part of the key, so each combination is cached on its own,
        /// e.g. "brands:0:True".
        /// </summary>
        public string CacheKey => "brands:" + RimId + ":" + standardProgram;

        public System.TimeSpan MaxAge => System.TimeSpan.FromMinutes(10);
    }

    public class CarsQuery : IQuery<IEnumerable<Car>>
    {
        private readonly string brand;
        private readonly string series;

        public CarsQuery(string brand, string series)
        {
            this.brand = brand;
            this.series = series;
        }

        public IEnumerable<Car> Execute(IDbConnection connection)
        {
            var query = this.GetQuery();

            return connection.Query<Car>(query, new { brand, series }, null, true).ToList();
        }

        private string GetQuery()
        {
            return @"select * from cs.cars where brand = @brand and series = @series";
        }
    }

    public class AllEditionsQuery : IQuery<IEnumerable<EditionSpecification>>
    {
        private readonly string brand;
        private readonly string series;
        private readonly int year;

        public bool StandardProgram { get; set; }

        public AllEditionsQuery(string brand, string series, int year)
        {
            this.brand = brand;
            // The appended wildcard turns the series test into a prefix LIKE match, e.g. "Golf"
            // also matches "Golf Plus".
            this.series = series + "%";
            this.year = year;
            this.StandardProgram = true;
        }

        public int RimId { get; set; }

        public int Year { get; set; }

        public IEnumerable<EditionSpecification> Execute(IDbConnection connection)
        {
            var sqlSelect = @"
                select * 
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram) 
                and CatalogueId=1 
                and brand = @brand
                and series like @series
                and (@year <= 0 or (yearbegin <= @year and (yearend >= @year or yearend = 0)))";
            // Year, when set, is sent in place of the year given to the constructor; 0 or less
            // turns the year filter off. A yearend of 0 counts as still in production.
            var editions = connection.Query<EditionSpecification>(sqlSelect, new { brand, series, year = Year > 0 ? Year : this.year, standardProgram = StandardProgram, rimid = RimId }, null, true).ToList();
            // Each non-blank part of a row's slash-separated EditionAggregated goes through that
            // row's Clone, so "A/B" yields two specifications.
            return editions.SelectMany(r => r.EditionAggregated.Split('/').Where(s => !string.IsNullOrWhiteSpace(s)).Select(r.Clone));
        }
    }

    public class EditionsQuery : IQuery<IEnumerable<EditionSpecification>>
    {
        private readonly string brand;
        private readonly string series;
        private readonly string _editionAggregated;
        private readonly string modelType;

        public bool StandardProgram { get; set; }

        /// <summary>
        /// StandardProgram starts as true. RimId and Year stay 0 unless set, which turns off the
        /// join and the year filter.
        /// </summary>
        public EditionsQuery(string brand, string series, string editionAggregated, string modelType)
        {
            this.brand = brand;
            this.series = series;
            _editionAggregated = editionAggregated;
            this.modelType = modelType;
            this.StandardProgram = true;
        }
        public int RimId { get; set; }
        public int Year { get; set; }

        public IEnumerable<EditionSpecification> Execute(IDbConnection connection)
        {
            // The model matches a whole EditionAggregated or one slash-delimited part of it at the
            // start, middle or end. For example, "2.0" matches "1.6/2.0/2.5". A value such as "X
            // (T)" matches a row whose EditionAggregated is X and whose modeltype is T. A null
            // modelType disables the model type test.
            var sqlSelect = @"
                select * 
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram) 
                and CatalogueId=1 
                and brand = @brand
                and series = @series
                and (modelType = @modelType or @modelType is null) 
                and (EditionAggregated = @model OR EditionAggregated like '%/' + @model + '/%' OR EditionAggregated like '%/' + @model OR EditionAggregated like @model+ '/%' OR  EditionAggregated + ' (' + modeltype + ')' = @model OR  EditionAggregated = @model) 
                and (@year <= 0 or (yearbegin <= @year and (yearend >= @year or yearend = 0)))
                order by EditionAggregated";
            // Only the Year property is sent, so no year filtering happens unless it is set above
            // 0.
            var editions = connection.Query<EditionSpecification>(sqlSelect, new { brand, series, year = Year, model = _editionAggregated, standardProgram = StandardProgram, rimid = RimId, modelType }, null, true).ToList();
            return editions.SelectMany(r => r.EditionAggregated.Split('/').Where(s => !string.IsNullOrWhiteSpace(s)).Select(r.Clone));
        }
    }

    public class ModelsQuery : IQuery<IEnumerable<string>>
    {
        private readonly string brand;
        private readonly string series;

        public bool StandardProgram { get; set; }

        public ModelsQuery(string brand, string series)
        {
            this.brand = brand;
            this.series = series;
            this.StandardProgram = true;
        }
        public int RimId { get; set; }

        public int Year { get; set; }

        public IEnumerable<string> Execute(IDbConnection connection)
        {
            var sqlSelect = @"
                 select distinct EditionAggregated, ModelType
                from cs.Cars " + (RimId > 0 ? "inner join inventory.CarItemCombinations ci on ci.carid = Cars.carid and ci.itemid = @rimid " : string.Empty) + @"where (standardprogram=1 or standardprogram=@standardProgram) 
                and CatalogueId=1 
                and brand = @brand
                and series = @series
                and (@year <= 0 or (yearbegin <= @year and (yearend >= @year or yearend = 0)))
                order by EditionAggregated, ModelType";

            // Rows are distinct on the edition and model type pair only, so the split below can
            // still repeat an edition string.
            var modelSpecifications = connection.Query<ModelSpecification>(sqlSelect,
                new { brand, series, year = Year, standardProgram = StandardProgram, rimid = RimId }, null, true).ToList();

            // Example: EditionAggregated "1.6/2.0" with ModelType "GTI" gives "1.6 (GTI)" and "2.0
            // (GTI)". With a blank ModelType only the trimmed edition is returned. Empty parts are
            // dropped before trimming, so a whitespace-only part comes out as an empty string.
            return
                modelSpecifications
                    .SelectMany(
                        modelSpecification => modelSpecification.EditionAggregated.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries),
                        (modelSpecification, edition) => string.IsNullOrWhiteSpace(modelSpecification.ModelType) ? edition.Trim() : $"{edition.Trim()} ({modelSpecification.ModelType.Trim()})");
        }
    }
}
