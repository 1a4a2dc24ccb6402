/*
 * Loads a customer's active pages, without Body, ordered by SortIndex. Slugs are then set over the
 * whole list, so duplicate titles are told apart.
 */
using System.Collections.Generic;
using System.Data;
using CustomerShop.Domain.Areas.Pages.Model;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using Dapper;

namespace CustomerShop.Domain.Areas.Pages.Reositories.Querieis
{
    public class PagesByDebtorQuery : IQuery<IEnumerable<UserPage>>
    {
        private readonly int customerId;
        private readonly IPostLoadProcessor<UserPage> _postLoadProcessor;

        public PagesByDebtorQuery(int customerId, IPostLoadProcessor<UserPage> postLoadProcessor)
        {
            this.customerId = customerId;
            _postLoadProcessor = postLoadProcessor;
        }

        public IEnumerable<UserPage> Execute(IDbConnection connection)
        {
            // The tab between the two string parts keeps "WHERE" from running into the column
            // name.
            var sql = "SELECT Id, Title, SortIndex, IsActive FROM cs.DebtorPages WHERE" +
                "\t[Customer Id] = @CustomerId AND IsActive = 1 ORDER BY SortIndex"; 
            var userPages = connection.Query<UserPage>(sql, new { CustomerId = customerId });
            // The slugs are set on the same objects that are returned.
            _postLoadProcessor.Process(userPages);
            return userPages;
        }
    }
}
