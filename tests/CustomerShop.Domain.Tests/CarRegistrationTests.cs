using System;
using System.IO;
using System.Linq;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Repositories;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Services;
using CustomerShop.Domain.Areas.PCDWarning;
using CustomerShop.Domain.Repositories;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    /// <summary>Jobs 11 and 12 on cars and registrations the tests store; the register web sites are the stand-in on 127.0.0.1:14380.</summary>
    public class CarRegistrationTests
    {
        /// <summary>
        /// Static, so the file, the server and the inserts are made once for all tests of the
        /// class, while the constructor runs for each test.
        /// </summary>
        static bool seeded;
        static string vehicles;
        static VehicleRegister.Server register;

        public CarRegistrationTests()
        {
            Db.Start();
            if (seeded) return;
            seeded = true;
            vehicles = Path.GetTempFileName();
            File.WriteAllLines(vehicles, new[] { "RG11170; 2012; 01-02-2010; Regcar, Alpha, 1,6 5d; e013-5; e1*2001/116*0123*05; 77", "RG11171;;;;;;; RG11170" });
            // The third test starts a new server on this same port and file.
            register = new VehicleRegister.Server(14380, vehicles);
            register.Start();
            // Matched by type approval number.
            Car(71160, "Regcar", "Alpha", "1,6 5d", "A", "5 x 112", 1980, 1985, "77kw", "e13", 5);
            // Betacar Beta: the 2,0 TDI editions share one edition group with two bolt patterns.
            Car(71161, "Betacar", "Beta", "2,0 TDI 5d Comfort", "TDI", "5 x 112", 1990, 1995, "103kw");
            // Car 71162 shares Betacar Beta but is in group Base, so it adds no bolt pattern to
            // the TDI group.
            Car(71162, "Betacar", "Beta", "1,6 3d Comfort", "Base", "5 x 112", 1990, 1995, "55kw");
            Car(71163, "Betacar", "Beta", "2,0 TDI 3d Comfort", "TDI", "5 x 100", 1990, 1995, "103kw");
            // Pcdcar: Gamma has two bolt patterns, Delta one besides the blank "0 x 0".
            Car(71170, "Pcdcar", "Gamma", "1,4", "X", "5 x 112", 1970, 1975);
            Car(71171, "Pcdcar", "Gamma", "1,4", "X", "4 x 100", 1970, 1975);
            Car(71172, "Pcdcar", "Delta", "1,4", "Y", "5 x 112", 1970, 1975);
            // The test expects Delta to get no warning, so the 0 x 0 pattern is not counted.
            Car(71173, "Pcdcar", "Delta", "1,4", "Y", "0 x 0", 1970, 1975);
            // ab11160 carries the approval number e13 with sub number 5 of car 71160. cd11161 has
            // only a description. ef11163 and ef11164 have descriptions that the test expects to
            // match no car.
            Db.Execute(@"insert into cs.carRegistrations (RegistrationNumber, Description, TypeApprovalNumber, TypeApprovalSubNumber, ModelYear, EngineSize, Quality, RawResponse, RawResponseTab1)
                         values (@Plate, @Description, @Number, @Sub, @ModelYear, @EngineSize, 0, '<html>tab0</html>', '<html>tab1</html>')",
                new[] { new { Plate = "ab11160", Description = "Regcar, Alpha, 1,6 5d", Number = "e13", Sub = 5, ModelYear = new DateTime(1982, 1, 1), EngineSize = 77 },
                        new { Plate = "cd11161", Description = "Betacar, Beta, 2,0 TDI 5d", Number = "", Sub = 0, ModelYear = new DateTime(1992, 1, 1), EngineSize = 103 },
                        new { Plate = "ef11163", Description = "Regcar, Alpha", Number = "", Sub = 0, ModelYear = new DateTime(1982, 1, 1), EngineSize = 77 },
                        new { Plate = "ef11164", Description = "Regcar Alpha", Number = "", Sub = 0, ModelYear = new DateTime(1982, 1, 1), EngineSize = 77 } });
        }

        /// <summary>
        /// Model is set to the series and EditionAggregated to the group. Engine, approval number
        /// and sub number may be null.
        /// </summary>
        static void Car(int id, string brand, string series, string edition, string group, string pcd, int yearBegin, int yearEnd, string engine = null, string approval = null, int? sub = null)
        {
            Db.Execute(@"insert into cs.Cars (CarId, Brand, Series, Model, Edition, EditionAggregated, PCD, YearBegin, YearEnd, EngineSize, TypeApprovalNumber, TypeApprovalSubNumber)
                         values (@id, @brand, @series, @series, @edition, @group, @pcd, @yearBegin, @yearEnd, @engine, @approval, @sub)",
                new { id, brand, series, edition, group, pcd, yearBegin, yearEnd, engine, approval, sub });
        }

        [Fact]
        public void Job11_lookup_matches_stored_registrations_and_stores_the_result()
        {
            var service = new CarRegistrationService();

            // Plates are looked up in upper case, while the repository reads below use lower case.
            var byApproval = service.Lookup("AB11160");
            Assert.Equal(71160, byApproval.Car);
            Assert.Equal("Regcar", byApproval.Brand);
            // This match by approval number reads Quality -1, not the 0 stored with the row.
            Assert.Equal(-1, byApproval.Quality);
            Assert.False(byApproval.HasPCDVariance);

            var byDescription = service.Lookup("CD11161");
            Assert.Equal(71161, byDescription.Car);
            Assert.Equal("Beta", byDescription.Series);
            // Matched by description, the TDI group with its two bolt patterns sets
            // HasPCDVariance. The stored row keeps the flag, with a log naming EngineSizeReducer.
            Assert.True(byDescription.HasPCDVariance);

            var stored = new CarRegistrationRepository()["cd11161"];
            Assert.Equal(71161, stored.Car);
            Assert.True(stored.HasPCDVariance);
            Assert.Contains("EngineSizeReducer", stored.Log);
            // A description without a series, or without a brand, matches no car.
            Assert.Null(service.Lookup("EF11163").Car);
            Assert.Null(service.Lookup("EF11164").Car);

            // An invalid plate must add no row, so the count is taken before the lookup and
            // compared after it.
            var count = new CarRegistrationRepository().All().Count();
            var invalid = service.Lookup("TOOLONGPLATE");
            Assert.Equal(new[] { "Invalid registration number" }, invalid.Errors);
            Assert.Null(invalid.Car);
            Assert.Equal(count, new CarRegistrationRepository().All().Count());
            Assert.False(CarRegistration.TryParseTypeApprovalNumber("A", out _));
        }

        [Fact]
        public void Job11_lookup_reads_the_register_through_the_stand_in_and_follows_a_replacement_plate()
        {
            var service = new CarRegistrationService();

            var read = service.Lookup("RG11170");
            Assert.Equal(71160, read.Car);
            Assert.Equal("Regcar", read.Brand);
            var stored = new CarRegistrationRepository()["rg11170"];
            Assert.Equal(71160, stored.Car);
            // Model year 2012 becomes 1 January 2012, and 01-02-2010 is read day first.
            Assert.Equal(new DateTime(2012, 1, 1), stored.ModelYear);
            Assert.Equal(new DateTime(2010, 2, 1), stored.InitialRegistration);
            Assert.Equal("Regcar, Alpha, 1,6 5d", stored.Description);
            // The register's e013-5 is expected to be stored as e13 with sub number 5, which is
            // how it matches car 71160.
            Assert.Equal("e13", stored.TypeApprovalNumber);
            Assert.Equal(5, stored.TypeApprovalSubNumber);
            Assert.Equal("e1*2001/116*0123*05", stored.EFTypeApprovalNumber);
            Assert.Equal(77, stored.EngineSize);
            Assert.Contains("Regcar, Alpha, 1,6 5d", stored.RawResponse);
            Assert.Contains("77", stored.RawResponseTab1);

            // RG11171 is unknown to the register, so the lookup follows the replacement RG11170
            // from the plate site and returns that registration.
            var replaced = service.Lookup("RG11171");
            Assert.Equal("rg11170", replaced.RegistrationNumber);
            Assert.Equal(71160, replaced.Car);
        }

        [Fact]
        public void Job11_a_plate_looked_up_while_the_sites_are_down_is_stored_without_a_car()
        {
            var service = new CarRegistrationService();

            // Closing the listener takes both sites down. The lookup must still store the plate,
            // without a car.
            register.Dispose();
            try
            {
                Assert.Null(service.Lookup("ZZ11173").Car);
                Assert.NotNull(new CarRegistrationRepository()["zz11173"]);
            }
            finally
            {
                register = new VehicleRegister.Server(14380, vehicles);
                register.Start();
            }
        }

        [Fact]
        public void Job12_warns_for_an_edition_with_two_bolt_patterns_only()
        {
            var cars = new CarRepository();
            var warnings = new PCDWarningService();

            // Gamma's 1,4 edition has 5 x 112 and 4 x 100, so either of its cars warns.
            Assert.True(warnings.ShouldWarn(cars.ByCarId(71170)));
            // Built in 2000, after either edition: no warning.
            Assert.False(warnings.ShouldWarn(cars.ByCarId(71170), 2000));
            Assert.True(warnings.ShouldWarn(cars.ByCarId(71171)));
            // Delta's only other pattern is 0 x 0, which is expected not to count as a second
            // pattern.
            Assert.False(warnings.ShouldWarn(cars.ByCarId(71172)));
        }
    }
}
