/*
 * Which featured-products tab is shown first; the default value 0 is Rims.
 */
using System.Web;

namespace CustomerShop.Domain.Areas.FeaturedProducts.Model
{
    public enum InitialTabType
    { 
        Rims = 0,
        Tires 
    }
}
