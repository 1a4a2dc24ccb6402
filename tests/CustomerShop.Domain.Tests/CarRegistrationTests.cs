using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Repositories;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Services;
using CustomerShop.Domain.Areas.PCDWarning;
using CustomerShop.Domain.Repositories;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    /// <summary>Jobs 11 and 12 on cars and registrations the tests store; the register web sites are never called.</summary>
    public class CarRegistrationTests
    {
        static bool seeded;

        public CarRegistrationTests()
        {
            Db.Start();
            if (seeded) return;
            seeded = true;
            // Matched by type approval number.
            Car(71160, "Regcar", "Alpha", "1,6 5d", "A", "5 x 112", 1980, 1985, "77kw", "e13", 5);
            // Betacar Beta: the 2,0 TDI editions share one edition group with two bolt patterns.
            Car(71161, "Betacar", "Beta", "2,0 TDI 5d Comfort", "TDI", "5 x 112", 1990, 1995, "103kw");
            Car(71162, "Betacar", "Beta", "1,6 3d Comfort", "Base", "5 x 112", 1990, 1995, "55kw");
            Car(71163, "Betacar", "Beta", "2,0 TDI 3d Comfort", "TDI", "5 x 100", 1990, 1995, "103kw");
            // Pcdcar: Gamma has two bolt patterns, Delta one besides the blank "0 x 0".
            Car(71170, "Pcdcar", "Gamma", "1,4", "X", "5 x 112", 1970, 1975);
            Car(71171, "Pcdcar", "Gamma", "1,4", "X", "4 x 100", 1970, 1975);
            Car(71172, "Pcdcar", "Delta", "1,4", "Y", "5 x 112", 1970, 1975);
            Car(71173, "Pcdcar", "Delta", "1,4", "Y", "0 x 0", 1970, 1975);
            Db.Execute(@"insert into cs.carRegistrations (RegistrationNumber, Description, TypeApprovalNumber, TypeApprovalSubNumber, ModelYear, EngineSize, Quality, RawResponse, RawResponseTab1)
                         values (@Plate, @Description, @Number, @Sub, @ModelYear, @EngineSize, 0, '<html>tab0</html>', '<html>tab1</html>')",
                new[] { new { Plate = "ab11160", Description = "Regcar, Alpha, 1,6 5d", Number = "e13", Sub = 5, ModelYear = new DateTime(1982, 1, 1), EngineSize = 77 },
                        new { Plate = "cd11161", Description = "Betacar, Beta, 2,0 TDI 5d", Number = "", Sub = 0, ModelYear = new DateTime(1992, 1, 1), EngineSize = 103 } });
        }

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

            var byApproval = service.Lookup("AB11160");
            Assert.Equal(71160, byApproval.Car);
            Assert.Equal("Regcar", byApproval.Brand);
            Assert.Equal(-1, byApproval.Quality);
            Assert.False(byApproval.HasPCDVariance);

            var byDescription = service.Lookup("CD11161");
            Assert.Equal(71161, byDescription.Car);
            Assert.Equal("Beta", byDescription.Series);
            Assert.True(byDescription.HasPCDVariance);

            var stored = new CarRegistrationRepository()["cd11161"];
            Assert.Equal(71161, stored.Car);
            Assert.True(stored.HasPCDVariance);
            Assert.Contains("EngineSizeReducer", stored.Log);

            var count = new CarRegistrationRepository().All().Count();
            var invalid = service.Lookup("TOOLONGPLATE");
            Assert.Equal(new[] { "Invalid registration number" }, invalid.Errors);
            Assert.Null(invalid.Car);
            Assert.Equal(count, new CarRegistrationRepository().All().Count());
        }

        [Fact]
        public void Job11_register_pages_are_read_into_the_registration()
        {
            CarRegistration.TryParseRegistrationNumber("XY11111", out var registration);
            var tab0 = "<html><body>" + Row("Model-år:", "2012") + Row("Første registreringsdato:", "01-02-2010") +
                       Row("Mærke, Model, Variant:", "VOLKSWAGEN, GOLF, 1,6 TDI 5d") + Row("Typeanmeldelses-/Typegodkendelsesnr.:", "E013-5") +
                       Row("EF-Type-godkendelsenr.:", "e1*2001/116*0123*05") + "</body></html>";
            var tab1 = "<html><body>" + Row("Største effekt:", "77.00") + "</body></html>";

            Parse("ParseStreamTab0", tab0, registration);
            Parse("ParseStreamTab1", tab1, registration);

            Assert.Equal(tab0, registration.RawResponse);
            Assert.Equal(tab1, registration.RawResponseTab1);
            Assert.Equal(new DateTime(2012, 1, 1), registration.ModelYear);
            Assert.Equal(new DateTime(2010, 2, 1), registration.InitialRegistration);
            Assert.Equal("VOLKSWAGEN, GOLF, 1,6 TDI 5d", registration.Description);
            Assert.Equal("E13", registration.TypeApprovalNumber);
            Assert.Equal(5, registration.TypeApprovalSubNumber);
            Assert.Equal("e1*2001/116*0123*05", registration.EFTypeApprovalNumber);
            Assert.Equal(77, registration.EngineSize);
            Assert.Empty(registration.Errors);
        }

        static string Row(string label, string value) => $"<div><div><label>{label}</label><span>{value}</span></div></div>";

        // The register pages are parsed by internal methods; the web shop reaches them only through the register.
        static void Parse(string method, string html, CarRegistration registration)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(html)))
                typeof(CarRegistrationService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { stream, registration });
        }

        [Fact]
        public void Job12_warns_for_an_edition_with_two_bolt_patterns_only()
        {
            var cars = new CarRepository();
            var warnings = new PCDWarningService();

            Assert.True(warnings.ShouldWarn(cars.ByCarId(71170)));
            Assert.True(warnings.ShouldWarn(cars.ByCarId(71171)));
            Assert.False(warnings.ShouldWarn(cars.ByCarId(71172)));
        }
    }
}
