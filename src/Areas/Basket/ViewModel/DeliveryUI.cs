/*
 * View model for the basket's delivery step. Map builds it from an Order, and MapToOrder writes
 * the user's choices back. Shipment drives everything: Pickup and Workshop mean shipping to a
 * dealer. In that case, a chosen DeliveryAddressId makes the ship-to address come from the
 * customer's stored DeliveryAddresses instead of the typed Delivery* fields.
 * FullDeliveryInstructions and WorkshopAddressSummary turn the same state into display text.
 */
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Delivery.Model;
using CustomerShop.Domain.Areas.Delivery.Services;
using CustomerShop.Domain.Areas.Localization.Extensions;
using CustomerShop.Domain.Areas.Setup;
using System;
using System.ComponentModel.DataAnnotations;

namespace CustomerShop.Domain.Areas.Basket.ViewModel
{
    public class DeliveryUI
    {
        //Deliveru UI
        public string DeliveryName { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryZipcode { get; set; }
        public string DeliveryCity { get; set; }

        /// <summary>
        /// Name, Attention, Address, City, Zipcode, Note and Country are filled by Map but are
        /// never written back by MapToOrder.
        /// </summary>
        public string Name { get; set; }

        public string Attention { get; set; }
        public string DeliveryAttention { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Zipcode { get; set; }

        public string Note { get; set; }

        public bool WorkshopMounted { get; set; }

        public DeliveryInstruction DeliveryInstruction { get; set; }
        public string CustomDeliveryInstructions { get; set; }

        /// <summary>
        /// Selects an entry in the customer's DeliveryAddresses. MapToOrder looks it up only when
        /// shipping to a dealer.
        /// </summary>
        public Guid? DeliveryAddressId { get; set; }

        public bool ShipToAddressIsSameAsSellToAddress => Shipment == ShipmentType.MyAddress;

        public string FullDeliveryInstructions
        {
            get
            {
                // For dealer shipments, the text depends only on WorkshopMounted, and
                // DeliveryInstruction is ignored.
                if ((Shipment == ShipmentType.Workshop || Shipment == ShipmentType.Pickup))
                {
                    if (WorkshopMounted)
                        return this.Localize("Monteres på værksted", "WorkshopMounting", "basket");
                    else
                        return this.Localize("Afhentes på værkstedet", "WorkshopPickup", "basket");
                }

                // A Custom instruction appends the user's text without localizing it. Any other
                // value builds a resource key from the enum name, e.g. a value named X gives
                // "DeliveryInstruction_X". An undefined value gives null from Enum.GetName, so the
                // key is just "DeliveryInstruction_".
                var txt = this.Localize("Varerne må: ", null, "basket");
                if (DeliveryInstruction == DeliveryInstruction.Custom)
                    return txt + CustomDeliveryInstructions;

                return txt + this.Localize("", "DeliveryInstruction_" + Enum.GetName(typeof(DeliveryInstruction), DeliveryInstruction), "basket");
            }
        }

        // shipping
        public AddressType AddressType { get; set; }
        public ShipmentType Shipment { get; set; }
        public bool ShipToDealer => Shipment == ShipmentType.Pickup || Shipment == ShipmentType.Workshop;

        public string CountryName { get; set; }
        public string DeliveryCountry { get; set; }
        public string DeliveryCountryName { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Clears both flags first, so a previous shipment choice on the order cannot linger.
        /// </summary>
        public void MapToOrder(Order order)
        {
            order.ShipToDealer = false;
            order.ShipToAddressIsSameAsSellToAddress = false;

            switch (Shipment)
            {
                case ShipmentType.Custom:
                    break;
                case ShipmentType.MyAddress:
                    order.ShipToAddressIsSameAsSellToAddress = true;
                    break;
                case ShipmentType.Pickup:
                    order.ShipToDealer = true;
                    break;
                case ShipmentType.Workshop:
                    order.ShipToDealer = true;
                    break;
                default:
                    // Any value not named above is rewritten to Workshop on this object as well.
                    // The ShipmentType and ShipToDealer assignments below then both reflect
                    // Workshop.
                    Shipment = ShipmentType.Workshop;
                    order.ShipToDealer = true;
                    break;
            }

            // These run after the switch so they pick up a Shipment changed by the default case.
            order.MountInWorkshop = WorkshopMounted;
            order.ShipmentType = Shipment;

            // ShipToDealer is true for Pickup and Workshop, the default case included, as the
            // switch set it.
            order.ShipToDealer = ShipToDealer;

            order.DeliveryAddressId = DeliveryAddressId;
            // The id is copied whatever the shipment type, but it is resolved only for dealer
            // shipments. The address fields then come from the stored address: attention is
            // cleared, country is nulled, and the debtor email is replaced only when the stored
            // address has one.
            if (order.ShipToDealer && DeliveryAddressId.HasValue)
            {
                DeliveryAddresses deliveryAddresses = new SetupManager().Get<DeliveryAddresses>(order.CustomerId);
                Address address = deliveryAddresses[DeliveryAddressId.Value];

                order.DeliveryName = address.Name;
                order.DeliveryAttention = "";
                order.DeliveryAddress = address.Address1;
                order.DeliveryAddress2 = address.Address2;
                order.DeliveryZipcode = address.Zipcode;
                order.DeliveryCity = address.City;
                order.DeliveryCountry = null;
                if (!string.IsNullOrWhiteSpace(address.Email))
                    order.CustomDebtorEmail = address.Email;
            }
            else
            {
                // Otherwise the typed Delivery* fields are copied as they are, including empty
                // ones.
                order.DeliveryName = DeliveryName;
                order.DeliveryAttention = DeliveryAttention;
                order.DeliveryAddress = DeliveryAddress;
                order.DeliveryAddress2 = DeliveryAddress2;
                order.DeliveryZipcode = DeliveryZipcode;
                order.DeliveryCity = DeliveryCity;
                order.DeliveryCountry = DeliveryCountry;
            }

            order.DeliveryInstruction = DeliveryInstruction;
            // CustomDeliveryInstructions reaches the order only through this call; it is never
            // assigned directly here.
            order.UpdateDeliveryInstruction(DeliveryInstruction, CustomDeliveryInstructions);

            order.AddressType = AddressType;
        }

        /// <summary>
        /// For a dealer shipment with a chosen address, returns its first address line in
        /// parentheses, e.g. "(Main St 1)"; otherwise returns null. The customer comes from the
        /// current DebtorService context, not from an order.
        /// </summary>
        public string WorkshopAddressSummary()
        {
            var context = DebtorService.Instance.Context();
            if ((Shipment == ShipmentType.Workshop || Shipment == ShipmentType.Pickup) && DeliveryAddressId.HasValue)
            {
                DeliveryAddresses addresses = new SetupManager().Get<DeliveryAddresses>(context.CustomerId);
                Address deliveryAddress = addresses[DeliveryAddressId.Value];

                return $"({deliveryAddress.Address1})";
            }
            return null;     
        }

        /// <summary>
        /// Builds the view model from a stored order. A null MountInWorkshop becomes false, and the
        /// remaining fields are copied one to one.
        /// </summary>
        public static DeliveryUI Map(Order order)
        {
            // Country names are looked up through a service scoped to the order's customer. A
            // missing country, or one without region info, gives "" rather than null.
            var countryService = new CountryService(order.CustomerId);

            return new DeliveryUI
            {
                WorkshopMounted = order.MountInWorkshop ?? false,
                Shipment = order.ShipmentType,
                
                DeliveryAddressId = order.DeliveryAddressId,
                DeliveryName = order.DeliveryName,
                DeliveryAttention = order.DeliveryAttention,
                DeliveryAddress = order.DeliveryAddress,
                DeliveryAddress2 = order.DeliveryAddress2,
                DeliveryZipcode = order.DeliveryZipcode,
                DeliveryCity = order.DeliveryCity,

                Name = order.Name,
                Attention = order.Attention,
                Address = order.Address,
                City = order.City,
                Zipcode = order.Zipcode,
                Note = order.Note,
                DeliveryInstruction = order.DeliveryInstruction,
                AddressType = order.AddressType,
                CustomDeliveryInstructions = order.CustomDeliveryInstructions,
                Country = order.Country,
                CountryName = countryService[order.Country]?.RegionInfo?.NativeName ?? "",
                DeliveryCountry = order.DeliveryCountry,
                DeliveryCountryName = countryService[order.DeliveryCountry]?.RegionInfo?.NativeName ?? "",


            };
        }
    }
}
