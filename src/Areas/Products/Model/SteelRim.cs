/*
 * A Rim subtype with no members of its own, selected by item type code 2.
 */
namespace CustomerShop.Domain.Areas.Products.Model
{
    public class SteelRim : Rim
    {
    }
}
