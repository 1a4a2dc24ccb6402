/*
 * Item VAT rate groups, plus a provider interface that exposes one.
 */
namespace CustomerShop.Domain.Areas.VAT.Models
{
    public interface IItemVATGroupCodeProvider
    {
        ItemVATGroupCode ItemVATGroupCode { get; }
    }

    public enum ItemVATGroupCode
    {
        Regular,
        Free,
        Reduced
    }
}
