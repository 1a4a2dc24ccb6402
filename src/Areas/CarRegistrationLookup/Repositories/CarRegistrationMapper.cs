/*
 * Maps CarRegistration to cs.carRegistrations for DapperExtensions. RegistrationNumber is the key
 * and the caller assigns it. InitialRegistrationDate, Errors and IsSuccess stay out of the
 * generated SQL.
 */
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model;
using DapperExtensions.Mapper;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Repositories
{
    public class CarRegistrationMapper : ClassMapper<CarRegistration>
    {
        public CarRegistrationMapper()
        {
            Table("carRegistrations");
            Map(i => i.RegistrationNumber).Key(KeyType.Assigned);
            Map(i => i.InitialRegistrationDate).Ignore();
            Map(i => i.Errors).Ignore();
            Map(i => i.IsSuccess).Ignore();

            Schema("cs");
            // AutoMap adds only the properties not already mapped above.
            AutoMap();
        }
    }
}
