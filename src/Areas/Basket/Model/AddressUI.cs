/*
 * Holds the delivery address fields entered for a basket and copies them to and from an Order. The
 * Required attributes mark the fields that data-annotation validation demands, while Attention,
 * Note and Country may stay empty. MapToOrder and Map copy the same nine fields in opposite
 * directions.
 */
using System.ComponentModel.DataAnnotations;
using CustomerShop.Domain.Areas.Debtor.Model;

namespace CustomerShop.Domain.Areas.Basket.Model
{
    public class AddressUI
    {
        [Required]
        public string Name { get; set; }
        public string Attention { get; set; }
        [Required]
        public string Address { get; set; }
        [Required]
        public string City { get; set; }
        [Required]
        public string Zipcode { get; set; }
        [Required]
        public string Phone { get; set; }
        [Required]
        public string Email { get; set; }
        public string Note { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Overwrites every address field on the order, writing null where a property is unset, so
        /// a partly filled AddressUI clears the order's existing values.
        /// </summary>
        public void MapToOrder(Order order)
        {
            order.Name = Name;
            order.Address = Address;
            order.City = City;
            order.Zipcode = Zipcode;
            order.Phone = Phone;
            order.Email = Email;
            order.Note = Note;
            order.Attention = Attention;
            order.Country = Country;
        }

        public static AddressUI Map(Order order)
        {
            return new AddressUI
            {
                Attention = order.Attention,
                Name = order.Name,
                Address = order.Address,
                City = order.City,
                Zipcode = order.Zipcode,
                Phone = order.Phone,
                Email = order.Email,
                Note = order.Note,
                Country = order.Country
            };
        }
    }
}
