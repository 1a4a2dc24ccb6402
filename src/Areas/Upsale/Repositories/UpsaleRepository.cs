/*
 * Handles upsale items with ItemRepository's behaviour unchanged; the subclass adds nothing.
 */
using CustomerShop.Domain.Areas.Products.Repositories;

namespace CustomerShop.Domain.Areas.Upsale.Repositories
{
    public class UpsaleRepository : ItemRepository
    {
    }
}
