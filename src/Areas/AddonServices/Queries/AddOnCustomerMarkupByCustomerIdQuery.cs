/*
 * Runs a parameterised Dapper select over cs.AddOnCustomerMarkup for one customer and maps each
 * row to AddOnCustomerMarkup. The result is fully materialised before returning, so the caller's
 * connection can be closed afterwards.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.AddonServices.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.AddonServices.Queries
{
	public class AddOnCustomerMarkupByCustomerIdQuery : IQuery<IEnumerable<AddOnCustomerMarkup>>
	{
		/// <summary>
		/// Fixed at construction, so each query object is bound to a single customer.
		/// </summary>
		readonly int customerId;

		public AddOnCustomerMarkupByCustomerIdQuery(int customerId)
		{
			this.customerId = customerId;
		}


		public IEnumerable<AddOnCustomerMarkup> Execute(IDbConnection connection)
		{
			// The anonymous object supplies @customerid. ToList runs the query immediately instead
			// of deferring it until enumeration.
			return connection.Query<AddOnCustomerMarkup>("select * from cs.AddOnCustomerMarkup where customerId = @customerid",
				new { customerid = customerId }).ToList();
		}
	}
}
