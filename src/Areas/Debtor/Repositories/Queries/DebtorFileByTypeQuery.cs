using System.Collections.Generic;
using System.Data;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories.Queries
{
    public class DebtorFileByTypeQuery : IQuery<IEnumerable<int>>
    {
        private readonly int customerId;
        private readonly FileType fileType;

        public DebtorFileByTypeQuery(int customerId, FileType fileType)
        {
            this.customerId = customerId;
            this.fileType = fileType;
        }

        public IEnumerable<int> Execute(IDbConnection connection)
        {
            return connection.Query<int>(@"select id from cs.DebtorFiles where [customer id] = @customerId and fileType = @fileType", new
            {
                customerId = customerId,
                fileType = fileType
            });
        }
    }
}
