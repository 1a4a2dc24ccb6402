/*
 * Item lookup for a debtor context: Initialize takes a batch of ids, Get returns items for ids,
 * and ByItemId fetches one item for a customer.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Debtor.Model;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public interface IItemLookupCache
    {
        IEnumerable<Model.Item> Get(IEnumerable<int> itemIds, DebtorContext debtorContext);
        void Initialize(IEnumerable<int> itemIds, DebtorContext debtorContext);
        Model.Item ByItemId(int itemId, int customerId);
    }
}
