using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Queries;
using CustomerShop.Domain.Repositories;
using Dapper;
using DapperExtensions;

namespace CustomerShop.Domain.Areas.Basket.Repositories
{
    /// <summary>
    /// Orders in cs.Orders with their lines in cs.OrderLines, written through OrderMapper and
    /// OrderLineMapper.
    /// </summary>
    public class OrderRepository : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get { return "connection-webcache"; }
        }

        /// <summary>
        /// Returns null when no order has this id. Lines are rebuilt as the tree their ParentId
        /// describes; a line whose parent is not stored is left out.
        /// </summary>
        public Order this[Guid orderId]
        {
            get
            {
                var order = this.Query(new OrdersByIdQuery(new[] { orderId })).FirstOrDefault();
                if (order == null) return null;

                List<OrderLine> lines;
                using (var conn = this.OpenConnection())
                {
                    lines = conn.Query<OrderLine>("select OrderLineId as Id, * from cs.OrderLines where OrderId = @orderId order by Created",
                        new { orderId }).ToList();
                }

                var children = lines.Where(l => l.ParentId != null).ToLookup(l => l.ParentId.Value);
                foreach (var line in lines)
                    line.Add(children[line.Id]);
                order.Add(lines.Where(l => l.ParentId == null));
                return order;
            }
        }

        public void SaveOrUpdate(Order order)
        {
            this.Save(order, null);
        }

        public void Update(Order order)
        {
            this.Save(order, true);
        }

        /// <summary>
        /// Writes the order and replaces its stored lines with the order's lines, in one
        /// transaction. With stored unknown, the order is updated when its id is found, else
        /// inserted.
        /// </summary>
        private void Save(Order order, bool? stored)
        {
            using (var conn = this.OpenConnection())
            using (var transaction = conn.BeginTransaction())
            {
                var exists = stored ?? conn.ExecuteScalar<int>("select count(*) from cs.Orders where OrderId = @Id", new { order.Id }, transaction) > 0;
                if (exists)
                    conn.Update(order, transaction);
                else
                    conn.Insert(order, transaction);

                conn.Execute("delete from cs.OrderLines where OrderId = @Id", new { order.Id }, transaction);
                conn.Insert(order.DecendingOrderLines, transaction);
                transaction.Commit();
            }
        }

        public IEnumerable<Guid> ByStatus(OrderStatus status)
        {
            using (var conn = this.OpenConnection())
            {
                return conn.Query<Guid>("select OrderId from cs.Orders where Status = @status", new { status }).ToList();
            }
        }

        public IEnumerable<Guid> CustomerApprovedButNoConfirmationSentToCustomer()
        {
            using (var conn = this.OpenConnection())
            {
                return conn.Query<Guid>("select OrderId from cs.Orders where Status = @status and IsOrderConfirmationSentToCustomer = 0",
                    new { status = OrderStatus.CustomerApproved }).ToList();
            }
        }

        public IEnumerable<Guid> CustomerApprovedButNoConfirmationSentToDebtor()
        {
            using (var conn = this.OpenConnection())
            {
                return conn.Query<Guid>("select OrderId from cs.Orders where Status = @status and IsOrderConfirmationSentToDebtor = 0",
                    new { status = OrderStatus.CustomerApproved }).ToList();
            }
        }
    }
}
