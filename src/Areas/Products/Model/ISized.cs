/*
 * Exposes an optional integer size that may be null.
 */
namespace CustomerShop.Domain.Areas.Products.Model
{
    public interface ISized
    {
        int? GetSize();
    }
}
