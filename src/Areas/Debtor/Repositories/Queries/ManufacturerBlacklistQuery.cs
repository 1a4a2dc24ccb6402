using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories.Queries
{
    public class ManufacturerBlacklistQuery : IQuery<ICollection<string>>, ICachable<IEnumerable<string>>
    {
        private readonly int customerId;

        public ManufacturerBlacklistQuery(int customerId)
        {
            this.customerId = customerId;
        }

        public ICollection<string> Execute(IDbConnection connection)
        {
            var list = connection.Query<string>(@"
                select [Manufacturer Code]
                from [cs].[Customer Shop Manufacturer Blacklist] 
                where [Customer Id] = @customerId", new { customerId }).ToList();

            return new HashSet<string>(list);
        }

        public string CacheKey
        {
            get { return GetType().Name + ":" + customerId; }
        }

        public TimeSpan MaxAge
        {
            get { return TimeSpan.FromHours(1); }
        }
    }
}
