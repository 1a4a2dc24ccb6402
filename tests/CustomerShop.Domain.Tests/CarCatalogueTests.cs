/*
 * Inserts five cars of the brand Zeta and one car-item link, then checks the CarRepository queries
 * for brands, series, years, cars, editions and models. The rows differ in catalogue,
 * standard-program flag, years and edition, so that each filter has an effect. Gamma is outside
 * the standard program, Delta is in catalogue 2, and only Beta Sport is linked to rim 9051. The
 * last two asserts use a repository outside the using block to look up cars by id and by approval
 * number.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Queries;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Repositories.Queries;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class CarCatalogueTests
    {
        public CarCatalogueTests()
        {
            Db.Start();
        }

        [Fact]
        public void Brands_series_years_cars_and_editions_come_from_the_standard_program()
        {
            // All rows share the bolt pattern, offset, centre bore, fitting and tyre sizes. Only
            // the parameters listed below differ.
            const string insert = @"insert into cs.Cars (CarId, CarEditionId, CatalogueID, StandardProgram, Brand, Series, Model, ModelType, Edition, EditionAggregated, YearBegin, YearEnd, PCD, ET, Centerbore, Fitting, FittingSize, FittingTop, OriginalTyreSize, RecommendedTyreSizes, TypeApprovalNumber, TypeApprovalSubNumber)
                values (@CarId, @CarId, @Catalogue, @Standard, 'Zeta', @Series, @Series, @ModelType, @Edition, @Aggregated, @YearBegin, @YearEnd, '5 x 112,0', 45, 57.1, 1, 1, 1, '195/65-15', '205/55-16, 225/45-17', @Approval, 1)";
            // Car 1052 has YearEnd 0, and the years asserted for Alpha start at the current year,
            // so it is treated as still current.
            Db.Execute(insert, new[]
            {
                new { CarId = 1051, Catalogue = 1, Standard = true, Series = "Alpha", ModelType = "Mk1", Edition = "1.6 Comfort (77 kW)", Aggregated = "1.6/2.0", YearBegin = 2010, YearEnd = 2014, Approval = "e1*1051" },
                new { CarId = 1052, Catalogue = 1, Standard = true, Series = "Alpha", ModelType = (string)null, Edition = "2.0 TDI", Aggregated = "2.0 TDI", YearBegin = 2015, YearEnd = 0, Approval = "e1*1052" },
                new { CarId = 1053, Catalogue = 1, Standard = true, Series = "Beta Sport", ModelType = "B", Edition = "GT", Aggregated = "GT", YearBegin = 2018, YearEnd = 2020, Approval = "e1*1053" },
                new { CarId = 1054, Catalogue = 1, Standard = false, Series = "Gamma", ModelType = "G", Edition = "Van", Aggregated = "Van", YearBegin = 2012, YearEnd = 2013, Approval = "e1*1054" },
                new { CarId = 1055, Catalogue = 2, Standard = true, Series = "Delta", ModelType = "D", Edition = "Old", Aggregated = "Old", YearBegin = 1990, YearEnd = 1995, Approval = "e1*1055" },
            });
            Db.Execute("insert into inventory.CarItemCombinations (CarId, ItemId) values (1053, 9051)");

            using (var repository = new CarRepository())
            {
                Assert.Contains("Zeta", repository.Query(new BrandsQuery()));
                Assert.Equal(new[] { "Zeta" }, repository.Query(new BrandsQuery { RimId = 9051 }));
                // One entry per series: Delta shows here but not in SeriesQuery below, and Gamma
                // shows in neither unless the standard-program filter is off.
                Assert.Equal(new[] { "Alpha", "Beta Sport", "Delta" }, repository.Query(new AllCarsQuery()).Where(c => c.Brand == "Zeta").Select(c => c.Series));
                Assert.Equal(new[] { "Alpha", "Beta Sport" }, repository.Query(new SeriesQuery("Zeta")));
                // Turning off the standard-program filter adds Gamma. Delta still stays out, so
                // the catalogue filter is applied separately.
                Assert.Equal(new[] { "Alpha", "Beta Sport", "Gamma" }, repository.Query(new SeriesQuery("Zeta") { StandardProgram = false }));
                Assert.Equal(new[] { "Beta Sport" }, repository.Query(new SeriesQuery("Zeta") { RimId = 9051 }));

                // Years run newest first, one per year from YearEnd down to YearBegin.
                Assert.Equal(new[] { 2020, 2019, 2018 }, repository.Query(new YearsQuery("Zeta", "Beta Sport")));
                var alphaYears = repository.Query(new YearsQuery("Zeta", "Alpha")).ToList();
                Assert.Equal(DateTime.UtcNow.Year, alphaYears.First());
                Assert.Equal(2010, alphaYears.Last());

                var cars = repository.Query(new CarsQuery("Zeta", "Alpha")).OrderBy(c => c.CarId).ToList();
                Assert.Equal(new[] { 1051, 1052 }, cars.Select(c => c.CarId));
                // ShortEdition drops the bracketed power from "1.6 Comfort (77 kW)".
                Assert.Equal("1.6 Comfort", cars[0].ShortEdition);
                // The original size comes first, then the comma-separated recommended sizes.
                // DefaultSize 15 is the rim size of 195/65-15.
                Assert.Equal(new[] { "195/65-15", "205/55-16", "225/45-17" }, cars[0].RecommendedTyreSizes);
                Assert.Equal(15, cars[0].DefaultSize);
                Assert.Equal(new[] { 16 }, new Car { RimSizeMin = 16, RimSizeMax = 16 }.RimSizes());

                // The slash-separated EditionAggregated "1.6/2.0" of car 1051 gives two editions
                // for 2012. In 2016 car 1051 has ended, and only the open-ended 1052 matches.
                var editions = repository.Query(new AllEditionsQuery("Zeta", "Al", 0) { Year = 2012 }).ToList();
                Assert.Equal(new[] { "1.6", "2.0" }, editions.Select(e => e.EditionAggregated));
                Assert.Equal(new[] { "2.0 TDI" }, repository.Query(new AllEditionsQuery("Zeta", "Al", 2016)).Select(e => e.EditionAggregated));
                // Built from PCD "5 x 112,0", ET 45 and centre bore 57.1, with the decimal comma
                // shown as a point.
                Assert.Equal("(5x112.0, ET45, Bolt, Ø 57.10)", editions[0].Riminfo);
                Assert.Equal("Bolt 12x1.25-17", editions[0].FittingDescription);
                // Edition 2.0 yields two rows, both from car 1051, whose aggregated text holds
                // 2.0. The full "2.0 TDI" matches only car 1052.
                Assert.Equal(new[] { 1051, 1051 }, repository.Query(new EditionsQuery("Zeta", "Alpha", "2.0", null)).Select(e => e.CarId));
                Assert.Equal(1052, repository.Query(new EditionsQuery("Zeta", "Alpha", "2.0 TDI", null)).Single().CarId);
                // Each model is an aggregated edition with its model type in brackets; car 1052
                // has no model type, so it has no brackets.
                Assert.Equal(new[] { "1.6 (Mk1)", "2.0 (Mk1)", "2.0 TDI" }, repository.Query(new ModelsQuery("Zeta", "Alpha")));

                Assert.Equal(1053, repository.Query(new CarByBrandAndServiesQuery("Zeta", "Beta Sport")).Single().CarId);
            }

            var carRepository = new CarRepository();
            Assert.Equal("Beta Sport", carRepository.ByCarId(1053).Series);
            Assert.Equal(1052, carRepository.ByApprovalNumber("e1*1052", 1).CarId);
        }
    }
}
