/*
 * Builds visit statistics by passing visit queries to a visits collection and geo-customer lookups
 * to a repository. Each async method runs its synchronous query on a task started through the task
 * factory. LoadDataAsync fills the count properties and VisitsBySalesman, so they stay null or
 * zero until it completes. The other methods return their results directly and do not depend on
 * it.
 */
using CustomerShop.Domain.Areas.CRM.Collections;
using CustomerShop.Domain.Areas.CRM.Models;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using Lds.MongoWrap;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerShop.Domain.Areas.CRM
{
	/// <summary>
	/// Generates statistics and reports about the visits on a given period.
	/// </summary>
	/// <example>
	/// using(var report = new CrmVisitReport(db))
	/// {
	///   await report.LoadDataAsync(start, end);
	/// }
	/// </example>
	public class CrmVisitReport : IDisposable
	{
		readonly VisitsCollection _visitCol;
		readonly GeoCustomerRepository _geoRepo;

		DateTime _start, _end;

		public CrmVisitReport(LegacyMongoDb Db)
		{
			_visitCol = new VisitsCollection(Db);
			_geoRepo = new GeoCustomerRepository();
		}

		/// <summary>
		/// Number of visits in the period.
		/// </summary>
		public int TotalVisitCount { get; private set; }
		/// <summary>
		/// Count of visits by salesman.
		/// </summary>
		public IReadOnlyDictionary<string, int> VisitCountsBySalesman { get; private set; }
		/// <summary>
		/// Count of visists per date within the period.
		/// </summary>
		public IReadOnlyDictionary<DateTime, int> VisitCountsByDate { get; private set; }
		/// <summary>
		/// Visits of the given salesmanUserId.
		/// </summary>
		public ReadOnlyCollection<Visit> VisitsBySalesman { get; private set; }

		public async Task LoadDataAsync(DateTime start, DateTime end, string salesmanUserId = null)
		{
			await Task.Factory.StartNew(() =>
			{
				var visitList = _visitCol.GetVisitsInInterval(start, end);

				_start = start;
				_end = end;

				// The keys are the ids already upper-cased by GetVisitsInInterval. Case variants
				// of one salesman's id therefore add up to one count.
				var counts = visitList.GroupBy(p => p.SalesmanUserId).ToDictionary(p => p.Key, p => p.Count());
				VisitCountsBySalesman = new ReadOnlyDictionary<string, int>(counts);


				// Grouping is by creation day, while the period is filtered by schedule time. For
				// example, a visit created on the 1st and scheduled on the 5th is counted under
				// the 1st.
				var countsByDate = visitList.GroupBy(p => p.DateCreated.Date).ToDictionary(p => p.Key, p => p.Count());
				VisitCountsByDate = new ReadOnlyDictionary<DateTime, int>(countsByDate);

				// The comparison is exact against upper-cased ids, so a lower-case salesmanUserId
				// finds nothing. When the argument is null, VisitsBySalesman keeps its earlier
				// value.
				if (salesmanUserId != null)
				{
					var visitsFilteredByUserId = visitList.Where(v => v.SalesmanUserId == salesmanUserId).ToList();
					VisitsBySalesman = new ReadOnlyCollection<Visit>(visitsFilteredByUserId);
				}

				TotalVisitCount = visitList.Count;
			});
		}

		public async Task<IReadOnlyList<Visit>> GetSalesmanVisitsAsync(string salesmanUserId, int days)
		{
			var visitList = await Task.Factory.StartNew(() => 
			{
				// The window runs from days before now up to now. Casting null to the type list
				// selects the overload that applies no type filter and matches the salesman
				// ignoring case.
				var list = _visitCol.GetVisitsInInterval(DateTime.Now.AddDays(-days), DateTime.Now, (IEnumerable<VisitTypes>)null, salesmanUserId);
				return new ReadOnlyCollection<Visit>(list);
			});
			return visitList;
		}

		public async Task<IReadOnlyList<Visit>> GetTypedVisitsAsync(DateTime start, List<VisitTypes> types = null, string salesmanUserId = null)
		{
			var visitList = await Task.Factory.StartNew(() =>
			{
				// The range runs from start up to the current time. A null or empty types list
				// applies no type filter, and the salesman match ignores case.
				var list = _visitCol.GetVisitsInInterval(start, DateTime.Now, types, salesmanUserId);
				return new ReadOnlyCollection<Visit>(list);
			});
			return visitList;
		}

		public async Task<List<GeoCustomer>> GetGeoCustomer(string[] customerIds)
		{
			var customers = await Task.Factory.StartNew(() =>
			{
				return _geoRepo.GetByIds(customerIds);
			});

			return customers;
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Returns the ids of salesmen with visits created in the last twelve months, with case
		/// variants merged into one.
		/// </summary>
		public async Task<string[]> GetSalemsanUserIds()
		{
			var salesmanUserIds = await Task.Factory.StartNew(() => _visitCol.GetSalesmanUserIds());
			return salesmanUserIds;
		}
	}
}
