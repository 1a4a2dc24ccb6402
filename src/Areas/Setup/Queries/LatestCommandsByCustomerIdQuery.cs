/*
 * Returns only the newest stored command for each setting name of one customer. Older changes stay
 * in the table but are ignored.
 */
using CustomerShop.Domain.Areas.Setup.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using System.Collections.Generic;
using System.Data;

namespace CustomerShop.Domain.Areas.Setup.Queries
{
    public class LatestCommandsByCustomerIdQuery : IQuery<IEnumerable<SettingChangeCommand>>
    {
        private readonly int customerId;

        public LatestCommandsByCustomerIdQuery(int customerId)
        {
            this.customerId = customerId;
        }

        public IEnumerable<SettingChangeCommand> Execute(IDbConnection connection)
        {
            // ROW_NUMBER restarts at 1 for each Name and counts from the newest Created value. So
            // rn = 1 keeps one row per name: with three rows named searchmodesetting, only the
            // latest survives. The rn column has no matching property, so Dapper ignores it. The
            // leading semicolon ends any earlier statement before WITH.
            var sql = @"
                ;WITH cte AS
                (
                   SELECT *, ROW_NUMBER() OVER (PARTITION BY Name ORDER BY Created DESC) AS rn
                   FROM [cs].[SettingChangeCommands]
                   Where customerId = @customerId
                )
                SELECT *
                FROM cte
                WHERE rn = 1
            ";
            return connection.Query<SettingChangeCommand>(sql, new { customerId });
        }
    }
}
