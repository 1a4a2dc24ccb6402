/*
 * Checks the CRM read side in three stages: debtors, totals, contacts, relations and visits are
 * seeded through the Navision connection and the web cache database; then the repositories that
 * read them are called; then visits go into the document collection that feeds the visit report.
 * Each test uses its own numbers (21xx, 22xx), because the in-process server is started once and
 * reused. Test parallelisation is switched off for the assembly, so seeded rows and the visit
 * collection are never written by two tests at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CustomerShop.Domain.Areas.CRM;
using CustomerShop.Domain.Areas.CRM.Collections;
using CustomerShop.Domain.Areas.CRM.Models;
using CustomerShop.Domain.Areas.CRM.Repositories;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using CustomerShop.Domain.Areas.Salesmen.Service;
using CustomerShop.Domain.Infrastructure.Database;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class CrmTests
    {
        /// <summary>
        /// Name of the connection-string entry passed to Db.Execute for the Navision-side tables;
        /// inserts without it go to the default web cache connection.
        /// </summary>
        const string Nav = "connection-navision";

        /// <summary>
        /// xUnit builds a new instance for every test, so Start runs before each one; after the
        /// first call it returns at once.
        /// </summary>
        public CrmTests() { Db.Start(); }

        [Fact]
        public async Task Customer_information_contacts_sales_and_visits_are_read_for_the_crm()
        {
            // The postal codes are chosen so the range queries below separate the four debtors.
            // D2101 at 5200 falls inside 5000-5999 and D2102 at 8000 does not. D2103's '0155'
            // reads as 155, inside 100-999, and D2104's 6000 falls outside it.
            Db.Execute("insert into dbo.[EW$Debitor] (Nummer, [Customer Id], Navn, Adresse, Postnr, [By], Telefon, [Sælgerkode], ChartMonthAmount, Latitude, Longitude) values ('D2101', 2101, 'Hjul A/S', 'Vej 1', '5200', 'Odense V', '12345678', 'S2101', 9000, 55.4, 10.4), ('D2102', 2102, 'Fælge ApS', 'Vej 2', '8000', 'Aarhus', '87654321', 'S2101', 100, 56.1, 10.2), ('D2103', 2103, 'Dæk ApS', 'Vej 3', '0155', 'København', '11223344', 'S2103', 0, 55.7, 12.6), ('D2104', 2104, 'Hjul ApS', 'Vej 4', '6000', 'Kolding', '44332211', 'S2103', 0, 55.5, 9.5)", null, Nav);
            // Only D2101 gets a totals row, which is why the purchase info for D2102 comes back
            // null.
            Db.Execute("insert into dbo.Lds_Debtor_BI_Totals (DebtorNo, PY, CYTD, PYTD, [4_CYTD], [8_PY_PCS]) values ('D2101', 120000, 40000, 35000, 25000, 12)", null, Nav);
            Db.Execute("insert into dbo.[EW$Kontakt] ([No_], Navn, Fornavn, Stilling, [E-mail]) values ('K2101', 'Anna Hansen', 'Anna', 'Indkøber', 'anna@hjul.dk')", null, Nav);
            // The relation row is what ties contact K2101 to debtor D2101, and the contact list
            // per customer follows it.
            Db.Execute("insert into dbo.[EW$Kontaktrelation] ([Kontaktnr_], Nummer, [Sammenkæd med tabel]) values ('K2101', 'D2101', 1)", null, Nav);
            Db.Execute("insert into dbo.[EW$CRM Visit] ([Line No_], Id, CustomerNo, SalesmanUserId, VisitType, DateCreated, ScheduleDateTime) values (210101, 'v1', 'D2101', 'S2101', 8, @d, @d), (210102, 'v2', 'D2101', 'S2101', 30, @d, @d)", new { d = new DateTime(2032, 3, 2) }, Nav);
            Db.Execute("insert into r2.DebtorInfo (CustomerId, DebtorNo, Latitude, Longitude, CompanyName, City, AccountCreditMax, IsReferenceRequired) values (2101, 'D2101', 55.4, 10.4, 'Hjul A/S', 'Odense V', 50000, 1), (2102, 'D2102', 56.1, 10.2, 'Fælge ApS', 'Aarhus', 0, 0)");
            // Only customer 2101 has shop settings, and the geo lookup below returns it alone,
            // named by the shop name rather than the debtor's company name.
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name]) values (2101, 1, 'Hjulbutikken')");

            var info = new CustomerInfoRepository();
            Assert.Equal(2101, info.GetCustomerInfo("D2101").CustomerId);
            var totals = info.GetCustomerPurchaseInfo("D2101");
            // Pairs each column with its property: PY, CYTD, 4_CYTD and 8_PY_PCS. PYTD is seeded
            // but not checked.
            Assert.Equal(new[] { 120000m, 40000m, 25000m, 12m }, new[] { totals.PastYear, totals.CurrentYearToDate, totals.CurrentYearToDateTyres, totals.PastYearPiecesProcessing });
            Assert.Null(info.GetCustomerPurchaseInfo("D2102"));
            var details = info.GetCustomerDetails("D2101");
            Assert.Equal(50000m, details.AccountCreditMax);
            Assert.True(details.IsReferenceRequired);
            Assert.Equal(2101, info.GetCustomerCreditInformation(2101).CustomerId);
            Assert.Equal(40000m, new NavSalesRepository().GetCustomerSalesStat("D2101").CurrentYearToDate);
            Assert.Equal("Anna Hansen", new ContactPersonRepository().ContactListByCustomer("D2101").Single().ContactFullName);
            Assert.Equal(new[] { "D2101" }, new CrmCustomerRepository().ByPostalAndSales(5000, 5999, 0, 0, "S2101").Select(c => c.CustomerNo));
            // Postal codes are compared as numbers: '0155' lies within 100-999, '6000' does not.
            Assert.Equal(new[] { "D2103" }, new CrmCustomerRepository().ByPostalAndSales(100, 999, 0, 0, "S2103").Select(c => c.CustomerNo));
            // The Where keeps only this test's customer, since the table may hold other rows at or
            // after that line id.
            Assert.Equal(new[] { "v2" }, new NavVisitRepository().GetAllFromLineId(210102).Where(v => v.CustomerNo == "D2101").Select(v => v.Id));
            Assert.Equal(VisitTypes.Scheduled, new NavVisitRepository().GetAll().First(v => v.Id == "v1").VisitType);

            var visits = new VisitsCollection(MongoSingleton.Instance.Db);
            var day = new DateTime(2032, 3, 2, 9, 0, 0);
            // This seeds two visits for S2101 and one for S2102, all at the same hour, so every
            // count below has a known value.
            foreach (var salesman in new[] { "S2101", "S2101", "S2102" })
                visits.Update(new Visit { CustomerNo = "D2101", SalesmanUserId = salesman, VisitType = VisitTypes.Scheduled, DateCreated = day, ScheduleDateTime = day });
            using (var report = new CrmVisitReport(MongoSingleton.Instance.Db))
            {
                // The window runs one day either side of the visits. With S2102 passed, the totals
                // still count all three visits and both salesmen, while VisitsBySalesman holds a
                // single entry.
                await report.LoadDataAsync(day.AddDays(-1), day.AddDays(1), "S2102");
                Assert.Equal(3, report.TotalVisitCount);
                Assert.Equal(2, report.VisitCountsBySalesman["S2101"]);
                // The date counts are keyed by the date with no time of day, hence day.Date.
                Assert.Equal(3, report.VisitCountsByDate[day.Date]);
                Assert.Single(report.VisitsBySalesman);
                Assert.Equal("Hjulbutikken", (await report.GetGeoCustomer(new[] { "2101", "2102" })).Single().Name);
            }
            // Salesman ids are compared upper-cased.
            var later = day.AddMonths(1);
            // This is written lower-case, a month later, so it stays outside the report window
            // above.
            visits.Update(new Visit { CustomerNo = "D2101", SalesmanUserId = "s2105", VisitType = VisitTypes.Phone, DateCreated = later, ScheduleDateTime = later });
            // The id comes back upper-case, so the change of case is applied on write or read, not
            // only in the filter. Passing VisitTypes.Na still returns the Phone visit.
            Assert.Equal(new[] { "S2105" }, visits.GetVisitsInInterval(later.AddDays(-1), later.AddDays(1), VisitTypes.Na, "S2105").Select(v => v.SalesmanUserId));
            // The purpose must survive a round trip through its string form.
            Assert.Equal(Purposes.Other, CrmEnumConverter.VisitPurposeStringToInt(CrmEnumConverter.VisitPurposeIntToString(Purposes.Other)));
        }

        [Fact]
        public void Salesmen_are_found_by_their_debtor_and_listed_by_group()
        {
            // The rows are chained: each debtor relates to one contact, and that contact's name
            // and e-mail match one salesman row.
            Db.Execute("insert into dbo.[EW$Debitor] (Nummer, [Customer Id], Navn) values ('D2201', 2201, 'Sælger Hansen'), ('D2202', 2202, 'Sælger Jensen'), ('D2203', 2203, 'Sælger Berg')", null, Nav);
            Db.Execute("insert into dbo.[EW$Kontakt] ([No_], Navn, [E-mail]) values ('K2201', 'Per Hansen', 'per@lanmenex.dk'), ('K2202', 'Ole Jensen', 'ole@lanmenex.dk'), ('K2203', 'Eva Berg', 'eva@lanmenex.dk')", null, Nav);
            Db.Execute("insert into dbo.[EW$Kontaktrelation] ([Kontaktnr_], Nummer, [Sammenkæd med tabel]) values ('K2201', 'D2201', 1), ('K2202', 'D2202', 1), ('K2203', 'D2203', 1)", null, Nav);
            // Only S2201 has both Status 1 and a group list containing SALG. S2202 lacks SALG and
            // S2203 has Status 0, and the lookups for their debtors return null.
            Db.Execute("insert into dbo.[EW$Sælger] (Kode, Navn, [E-mail], Mobiltlf, Status, MedlemAfGrp) values ('S2201', 'Per Hansen', 'per@lanmenex.dk', '20202020', 1, 'SALG;SALGSRAPPORT'), ('S2202', 'Ole Jensen', 'ole@lanmenex.dk', '30303030', 1, 'LAGER'), ('S2203', 'Eva Berg', 'eva@lanmenex.dk', '40404040', 0, 'SALG')", null, Nav);

            var salesmen = new SalesmanService();
            var per = salesmen.GetById("D2201");
            Assert.Equal(new[] { "S2201", "Per Hansen", "20202020" }, new[] { per.Code, per.Name, per.MobilePhone });
            Assert.Null(salesmen.GetById("D2202"));
            Assert.Null(salesmen.GetById("D2203"));
            // S2202, whose only group is LAGER, must be absent from the list; S2203 is not checked
            // here.
            var list = salesmen.GetSalesmanList().Select(s => s.Code).ToList();
            Assert.Contains("S2201", list);
            Assert.DoesNotContain("S2202", list);
        }
    }
}
