/*
 * Loads one full page through the stored procedure cs.Debtor_PageLoad and sets its slug.
 */
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Pages.Model;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using Dapper;

namespace CustomerShop.Domain.Areas.Pages.Reositories.Querieis
{
    internal class PageByDebtorAndIdQuery : IQuery<UserPage>
    {
        private readonly int pageId;
        private readonly IPostLoadProcessor<UserPage> _postLoadProcessor;

        public PageByDebtorAndIdQuery(int pageId, IPostLoadProcessor<UserPage> postLoadProcessor)
        {
            this.pageId = pageId;
            _postLoadProcessor = postLoadProcessor;
        }

        public UserPage Execute(IDbConnection connection)
        {
            // SingleOrDefault throws if the procedure returns more than one row.
            var userPage = connection.Query<UserPage>("cs.Debtor_PageLoad", new { Id = pageId }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            // The page is processed alone, so its title is counted once and its slug never gets a
            // number suffix.
            _postLoadProcessor.Process(new[] { userPage });
            return userPage;
        }
    }
}
