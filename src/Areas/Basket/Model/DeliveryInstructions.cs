/*
 * Enums for the kind of delivery address and where a delivery is left; 0 marks an unset value.
 */
namespace CustomerShop.Domain.Areas.Basket.Model
{
 
    public enum AddressType
    {
        Undefined = 0,
        Private,
        Business
    }

    public enum DeliveryInstruction
    {
        Unspecified = 0,
        FrontDoor = 1,
        Carport = 2,
        Shed = 3,
        Backyard = 4,
        DeliveryCentral = 5,
        Custom = -1
    }
}
