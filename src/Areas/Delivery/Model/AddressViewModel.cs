/*
 * Extends Address with an Id, so an address and its dictionary key can travel together, such as an
 * entry from DeliveryAddresses.Addresses.
 */
using System;

namespace CustomerShop.Domain.Areas.Delivery.Model
{
    public class AddressViewModel: Address
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Copies all six Address fields into a new instance and attaches the given id.
        /// </summary>
        public static AddressViewModel Map(Guid id, Address address)
        {
            return new AddressViewModel()
            {
                Address1 = address.Address1,
                Address2 = address.Address2,
                City = address.City,
                Id = id,
                Name = address.Name,
                Zipcode = address.Zipcode,
                Email = address.Email
            };
        }
    }
}
