/*
 * Shipment choices for an order, with 0 as the unset value.
 */
namespace CustomerShop.Domain.Areas.Basket.Model
{
    public enum ShipmentType
    {
        Undefined = 0,
        Custom = 1,
        MyAddress = 2,
        Pickup = 3,
        Workshop = 4
    }
}
