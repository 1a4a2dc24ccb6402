/*
 * Dapper queries on cs.Orders: ConvertOrderIds turns a set of guid or numeric order ids into pairs
 * holding both, and OrdersByIdQuery loads whole orders by guid, each run by passing an open
 * IDbConnection to Execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using CustomerShop.Domain.Repositories.Queries;
using System.Linq;
using CustomerShop.Domain.Utilities;
using CustomerShop.Domain.Areas.Basket.Model;

namespace CustomerShop.Domain.Areas.Basket.Queries
{
	public class OrderIdMapping
	{
		public int NumericOrderId;
		public Guid OrderId;
	}

	public class ConvertOrderIds : IQuery<IEnumerable<OrderIdMapping>>
	{
		private readonly IEnumerable<int> _numericOrderIds;
		private readonly IEnumerable<Guid> _guidOrderIds;

		public ConvertOrderIds(IEnumerable<int> numericOrderIds)
		{
			_numericOrderIds = numericOrderIds;
		}

		public ConvertOrderIds(IEnumerable<Guid> orderIds)
		{
			_guidOrderIds = orderIds;
		}

		public IEnumerable<OrderIdMapping> Execute(IDbConnection connection)
		{
			// Dapper expands the sequence into an IN list; the guid set is checked first, and each
			// constructor sets only one field.
			if (_guidOrderIds != null)
				return
						connection.Query<OrderIdMapping>("select OrderId, NumericOrderId from cs.Orders where OrderId IN @orderIds",
								new { orderIds = _guidOrderIds });
			if (_numericOrderIds != null)
				return
						connection.Query<OrderIdMapping>("select OrderId, NumericOrderId from cs.Orders where NumericOrderId IN @orderIds",
								new { orderIds = _numericOrderIds });
			// Reached only when the constructor got a null sequence.
			throw new Exception("Neither ctor used. This should not happen.");
		}
	}

	public class OrdersByIdQuery : IQuery<IEnumerable<Order>> {
		readonly IEnumerable<Guid> orderIds;

		public OrdersByIdQuery(IEnumerable<Guid> orderIds)
		{
			this.orderIds = orderIds;
		}

		public IEnumerable<Order> Execute(IDbConnection connection)
		{
			// The orderid column is also selected as id so it fills the Order's Id.
			return connection.Query<Order>("select orderid as id, * from cs.orders where orderId in @orderIds", new {orderIds});
		}
	}
}
