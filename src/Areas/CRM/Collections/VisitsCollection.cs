/*
 * Stores Visit documents in the "Visits" collection and adds visit queries. Both interval
 * overloads start from one shared query and then narrow its results by visit type and salesman.
 * The first overload upper-cases the loaded salesman ids and compares them exactly. The second
 * compares them ignoring case. Separately, the collection lists the salesman ids seen over the
 * past year and can set the exchange-read flag on one visit.
 */
using CustomerShop.Domain.Areas.CRM.Models;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.CRM.Collections
{
	public class VisitsCollection : LegacyCollectionBaseStringId<Visit>
	{
		public VisitsCollection(LegacyMongoDb db)
			: base("Visits", db)
		{
		}

		public void SetExchangeFlagRead(string visitId)
		{
			// The id must be a valid ObjectId string. The returned document is discarded, so the
			// only effect is setting ReadByExchange to true.
			var args = new FindAndModifyArgs
			{
				Query = Query.EQ("_id", new ObjectId(visitId)),
				Update = Update<Visit>.Set(p => p.ReadByExchange, true),
				VersionReturned = FindAndModifyDocumentVersion.Modified
			};
			Collection.FindAndModify(args);
		}

		public void SetExchangeFlagRead(Visit visit)
		{
			SetExchangeFlagRead(visit.Id);
		}

		/// <summary>
		/// Returns a list of visits between from-to date
		/// </summary>
		/// <param name="from">From date</param>
		/// <param name="to">To date</param>
		/// <param name="visitType">If not NA only returns the visit type.</param>
		/// <returns>All visits between from and to.</returns>
		public List<Visit> GetVisitsInInterval(DateTime from, DateTime to, VisitTypes visitType = VisitTypes.Na, string salesmanId = null)
		{
			// Read once, so the upper-cased ids below are the ones filtered and returned.
			IEnumerable<Visit> list = visitsIntervalled(from, to).ToList();

			foreach (var item in list)
			{
				// Upper-casing the ids means a salesmanId filter matches only in upper case. For
				// example, a stored "jd" becomes "JD", so "jd" matches nothing and "JD" matches.
				item.SalesmanUserId = item.SalesmanUserId.ToUpper();
			}

			if (visitType != VisitTypes.Na)
				list = list.Where(v => v.VisitType == visitType);

			if (!String.IsNullOrEmpty(salesmanId))
				list = list.Where(v => v.SalesmanUserId == salesmanId);

			return list.ToList();
		}

		public List<Visit> GetVisitsInInterval(DateTime from, DateTime to, IEnumerable<VisitTypes> visitTypes, string salesmanId = null)
		{
			var list = visitsIntervalled(from, to);

			if (visitTypes != null)
			{
				var visitTypeList = visitTypes.ToList();
				// An empty type list is treated like null, so no type filter is applied.
				if(visitTypeList.Any())
					list = list.Where(v => visitTypeList.Contains(v.VisitType));
			}

			if (!String.IsNullOrEmpty(salesmanId))
				list = list.Where(v => v.SalesmanUserId.ToUpperInvariant() == salesmanId.ToUpperInvariant());

			return list.ToList();
		}

		public string[] GetSalesmanUserIds()
		{
			// Every visit created in the last twelve months is loaded into memory. The ids are
			// then grouped ignoring case, so "ab" and "AB" yield one key, taken from the first
			// visit met.
			var groupedBySalesman = Collection.AsQueryable().Where(v => v.DateCreated >= DateTime.Now.AddMonths(-12)).ToList().GroupBy(v => v.SalesmanUserId, StringComparer.InvariantCultureIgnoreCase);
			var salesmanUserIds = groupedBySalesman.Select(grp => grp.Key).ToArray();
			return salesmanUserIds;
		}

		IQueryable<Visit> visitsIntervalled(DateTime from, DateTime to)
		{
			// Both bounds are inclusive. Visits that have Deleted set or lack a CustomerNo are
			// excluded.
			return Collection.AsQueryable().Where(v => v.ScheduleDateTime >= from && v.ScheduleDateTime <= to && v.Deleted == null && v.CustomerNo != null);
		}
	}
}
