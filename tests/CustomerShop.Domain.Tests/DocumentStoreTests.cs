/*
 * Checks storage of two kinds of data. The debtor file repository keeps one file per customer and
 * file type, and its upload, list, read, replace and delete steps are run in order. The page info
 * and visits collections, reached through MongoSingleton, are checked for how they read data back
 * and filter it. The visits test builds its data through a local helper and filters by interval,
 * type and salesman, then sets the exchange read flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.CRM.Collections;
using CustomerShop.Domain.Areas.CRM.Models;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using CustomerShop.Domain.Areas.PageInfo.Model;
using CustomerShop.Domain.Areas.PageInfo.Repositories;
using CustomerShop.Domain.Infrastructure.Database;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class DocumentStoreTests
    {
        [Fact]
        public void Debtor_files_are_uploaded_listed_read_replaced_and_deleted_and_page_info_is_read_back()
        {
            var repository = new DebtorFileRepository();
            var logo = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            var terms = new byte[] { 37, 80, 68, 70, 9, 8 };
            // A logo and a terms file for the same customer, so GetFiles has two entries.
            repository.UpdateFile(new DebtorFile { CustomerId = 1901, FileType = FileType.Logo, Format = FileFormat.Png, Data = logo });
            repository.UpdateFile(new DebtorFile { CustomerId = 1901, FileType = FileType.Terms, Format = FileFormat.Pdf, Data = terms });

            var files = repository.GetFiles(1901);
            Assert.Equal(2, files.Count);
            var termsId = files.Single(f => f.FileType == FileType.Terms).Id;
            var oldLogoId = files.Single(f => f.FileType == FileType.Logo).Id;
            Assert.Equal(terms, repository.GetFile(termsId).Data);

            var newLogo = new byte[] { 255, 216, 255, 224, 4, 5 };
            // A second logo replaces the first. The count stays at two and the old id no longer
            // resolves, and the returned result carries the new id and a content type derived from
            // the Jpg format.
            var replaced = repository.UpdateFile(new DebtorFile { CustomerId = 1901, FileType = FileType.Logo, Format = FileFormat.Jpg, Data = newLogo });
            Assert.Equal(2, repository.GetFiles(1901).Count);
            Assert.Null(repository.GetFile(oldLogoId));
            Assert.Equal("image/jpeg", replaced.ContentType);
            Assert.Equal(FileFormat.Jpg, repository.GetFile(replaced.FileId).Format);
            // Lookup by customer and type returns the current file with its new data and format.
            var readBack = repository.GetFromCustomerId(1901, FileType.Logo);
            Assert.Equal(newLogo, readBack.Data);
            Assert.Equal(FileFormat.Jpg, readBack.Format);

            // Deleting by id removes only the terms file. After that the type lookup returns null,
            // not another file.
            repository.Delete(termsId);
            Assert.Equal(FileType.Logo, repository.GetFiles(1901).Single().FileType);
            Assert.Null(repository.GetFromCustomerId(1901, FileType.Terms));

            var pages = new PageInfoCollection(MongoSingleton.Instance.Db);
            // The path passed to the constructor becomes the document id that the query below
            // matches on.
            pages.Update(new PageInfoModel("/om-os") { Title = "Om os", Text = "<p>Dæk og fælge</p>", IsActive = true });
            // It reads through a new collection instance, so the values come from storage and not
            // from the one that wrote them; IsNew is false on a document read back.
            var page = new PageInfoCollection(MongoSingleton.Instance.Db).Queryable.Single(p => p.Id == "/om-os");
            Assert.Equal("Om os", page.Title);
            Assert.Equal("<p>Dæk og fælge</p>", page.Text);
            Assert.True(page.IsActive);
            Assert.False(page.IsNew);
        }

        [Fact]
        public void Visits_are_read_by_interval_type_and_salesman_and_marked_read_by_exchange()
        {
            var visits = new VisitsCollection(MongoSingleton.Instance.Db);
            var day = new DateTime(2031, 5, 14, 10, 0, 0);
            // Each visit is written for one customer, and its Id is then taken from the returned
            // object to match results.
            Visit Add(string salesman, VisitTypes type, DateTime scheduled, DateTime? deleted = null)
            {
                var visit = new Visit { CustomerNo = "10042", SalesmanUserId = salesman, VisitType = type, DateCreated = DateTime.Now, ScheduleDateTime = scheduled, Deleted = deleted };
                visits.Update(visit);
                return visit;
            }
            var scheduled = Add("JOHN", VisitTypes.Scheduled, day);
            var phone = Add("MARY", VisitTypes.Phone, day.AddDays(1));
            // Marked deleted, so no query returns it, though it matches the interval and salesman.
            Add("JOHN", VisitTypes.Scheduled, day, deleted: DateTime.Now);
            // Scheduled 30 days out, beyond the two-day window.
            Add("JOHN", VisitTypes.Scheduled, day.AddDays(30));

            var from = day.AddDays(-2);
            var to = day.AddDays(2);
            // With no filters, both live visits in the window are expected, scheduled before
            // phone.
            Assert.Equal(new[] { scheduled.Id, phone.Id }, visits.GetVisitsInInterval(from, to).Select(v => v.Id));
            Assert.Equal(new[] { scheduled.Id }, visits.GetVisitsInInterval(from, to, VisitTypes.Scheduled).Select(v => v.Id));
            // Types in the list are ORed: Unscheduled matches nothing here and Phone matches the
            // phone visit.
            Assert.Equal(new[] { phone.Id }, visits.GetVisitsInInterval(from, to, new List<VisitTypes> { VisitTypes.Phone, VisitTypes.Unscheduled }).Select(v => v.Id));
            // The cast picks the list overload with no type filter. Lower-case "john" still
            // matches JOHN.
            Assert.Equal(new[] { scheduled.Id }, visits.GetVisitsInInterval(from, to, (IEnumerable<VisitTypes>)null, "john").Select(v => v.Id));
            Assert.Contains("JOHN", visits.GetSalesmanUserIds());
            Assert.Contains("MARY", visits.GetSalesmanUserIds());

            // Only the visit passed in is flagged; the phone visit must stay unread.
            visits.SetExchangeFlagRead(scheduled);
            Assert.True(visits.Queryable.Single(v => v.Id == scheduled.Id).ReadByExchange);
            Assert.False(visits.Queryable.Single(v => v.Id == phone.Id).ReadByExchange);
        }
    }
}
