/*
 * Customer VAT group by location, plus a provider interface that exposes it.
 */
namespace CustomerShop.Domain.Areas.VAT.Models
{
    public interface ICustomerVATGroupCodeProvider
    {
        CustomerVATGroupCode CustomerVATGroupCode { get; }
    }

    public enum CustomerVATGroupCode
    {
        National,
        OutsideEU,
        InsideEU
    }
}
