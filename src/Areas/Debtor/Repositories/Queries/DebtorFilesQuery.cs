using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories.Queries
{
    public class DebtorFilesQuery : IQuery<IEnumerable<DebtorFile>>
    {
        private readonly int customerId;

        public DebtorFilesQuery(int customerId)
        {
            this.customerId = customerId;
        }

        public IEnumerable<DebtorFile> Execute(IDbConnection connection)
        {
            return connection.Query<DebtorFile>(@"select id, FileType from cs.DebtorFiles where [Customer Id] = @CustomerId", new
            {
                CustomerId = customerId
            }).ToList();
        }
    }
}
