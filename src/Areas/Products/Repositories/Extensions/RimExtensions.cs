/*
 * Looks up a single Rim or Tire by item id for the context's customer. The DebtorContext overloads
 * open and dispose their own repository. The ItemRepository overloads use the caller's repository
 * and leave its lifetime to the caller.
 */
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;

namespace CustomerShop.Domain.Areas.Products.Repositories.Extensions
{
    public static class RimExtensions
    {
        public static Rim Rim(this DebtorContext context, int id)
        {
            using (var repo = new ItemRepository())
            {
                // OfType drops items of other types, so FirstOrDefault gives null for a missing id
                // or a non-rim item; SteelRims count as rims.
                return repo.Query(new ItemsByIdsQuery(context.CustomerId, new[] { id })).OfType<Rim>().FirstOrDefault();
            }
        }

        public static Rim Rim(this ItemRepository itemRepository, DebtorContext context, int itemId)
        {
            return itemRepository.Query(new ItemsByIdsQuery(context.CustomerId, new[] { itemId })).OfType<Rim>().FirstOrDefault();
        }

        public static Tire Tire(this ItemRepository itemRepository, DebtorContext context, int itemId)
        {
            return itemRepository.Query(new ItemsByIdsQuery(context.CustomerId, new[] { itemId })).OfType<Tire>().FirstOrDefault();
        }

        public static Tire Tire(this DebtorContext context, int id)
        {
            using (var repo = new ItemRepository())
            {
                return repo.Query(new ItemsByIdsQuery(context.CustomerId, new[] { id })).OfType<Tire>().FirstOrDefault();
            }
        }
    }
}
