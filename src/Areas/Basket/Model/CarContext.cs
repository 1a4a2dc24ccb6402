/*
 * Pairs a car id with its registration number, and Order.AddGrouped takes the pair to tie a
 * grouped line to that car.
 */
namespace CustomerShop.Domain.Areas.Basket.Model
{
    public class CarContext {
        public int CarId { get; set; }
        public string RegistrationNumber { get; set; }

        public CarContext(int carId, string registrationNumber) {
            CarId = carId;
            RegistrationNumber = registrationNumber;
        }
    }
}
