/*
 * Holds a customer's delivery addresses as a setting keyed by Guid, serialized by Newtonsoft.Json
 * through the private dictionary field only. The dictionary is created lazily, so a new instance,
 * or one deserialized without addresses, reads as empty until Add, Update or EnsureInitialized
 * runs.
 */
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Setup.Model;
using CustomerShop.Domain.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Delivery.Model
{
    public class DeliveryAddresses : ISetting
    {
        [JsonProperty]
        IDictionary<Guid, Address> addresses;

        [JsonIgnore]
        public IEnumerable<Tuple<Guid, Address>> Addresses
            => addresses?.Select(i => Tuple.Create(i.Key, i.Value)) ?? Enumerable.Empty<Tuple<Guid, Address>>();


        public void Add(Guid id, Address address)
        {
            addresses = addresses ?? new Dictionary<Guid, Address>();
            // Dictionary.Add throws if the id is already present; Update overwrites instead.
            addresses.Add(id, address);
        }

        public void Remove(Guid addressId)
        {

            addresses?.Remove(addressId);
        }

        public void Update(Guid id, Address address)
        {
            addresses = addresses ?? new Dictionary<Guid, Address>();
            addresses[id] = address;
        }

        public bool EnsureInitialized(DebtorContext context)
        {

            addresses = addresses ?? new Dictionary<Guid, Address>();

            // Seeds only an empty collection, and returns true only when the shop's own address
            // has just been added as the first entry.
            if (addresses.Count > 0) return false;

            // The key is whatever Guid HashGuid returns for the customer id.
            addresses.Add(context.CustomerId.HashGuid(), new Address()
            {
                Name = context.ShopSetting.ShopName,
                Address1 = context.ShopSetting.Address,
                City = context.ShopSetting.City,
                Zipcode = context.ShopSetting.Zipcode
            });

            return true;
        }

        /// <summary>
        /// An unknown id, or no dictionary at all, yields a new empty Address that is not stored.
        /// </summary>
        public Address this[Guid value] => addresses != null && addresses.ContainsKey(value) ? addresses[value] : new Address();
    }

    public class Address
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }

    }
}
