/*
 * Dapper repository for customer pages. It also acts as the post-load step its own queries call,
 * so every loaded page gets a slug.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Pages.Model;
using CustomerShop.Domain.Areas.Pages.Reositories.Querieis;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Utilities;
using System.Linq;

namespace CustomerShop.Domain.Areas.Pages.Reositories
{
    public class PageRepository : AbstractDapperRepository<UserPage, int>, IPostLoadProcessor<UserPage>
    {
        public PageRepository()
            : base("WebData")
        {
        }

        /// <summary>
        /// Pages with the same title get their SortIndex as a suffix, so "News" at 0 and 2 becomes
        /// "news" and "news-2". A title that appears once, or any SortIndex of 0, gets no suffix.
        /// </summary>
        public static void UpdateSlugs(IEnumerable<UserPage> pages)
        {
            foreach (var userPage in pages)
            {
                var count = pages.Count(p => p.Title == userPage.Title);
                if (count == 1 || userPage.SortIndex == 0) userPage.UpdateSlug();
                else userPage.UpdateSlug(userPage.SortIndex);
            }
        }

        public void Process(IEnumerable<UserPage> entities)
        {
            UpdateSlugs(entities);
        }

        public UserPage BySlug(int customerId, string slug)
        {
            // This list query leaves out Body, so the match is loaded again in full by id.
            var pagesByCustomer = Query(new PagesByDebtorQuery(customerId, this));
            // Two active pages sharing a title at SortIndex 0 share a slug; the first is taken.
            var pageFirstFetch = pagesByCustomer.FirstOrDefault(p => p.GetSlug() == slug);
            // Returns null when no active page of the customer has this slug.
            if (pageFirstFetch == null) return null;
            return Query(new PageByDebtorAndIdQuery(pageFirstFetch.Id, this));
        }

    }
}
