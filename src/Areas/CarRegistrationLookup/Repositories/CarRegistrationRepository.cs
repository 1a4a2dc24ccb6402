/*
 * Loads and saves CarRegistration rows in cs.carRegistrations through the connection-webcache
 * database, opening and disposing a connection inside each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model;
using CustomerShop.Domain.Repositories;
using Dapper;
using DapperExtensions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Repositories
{
    public class CarRegistrationRepository : Repository
    {
        protected override string ConnectionStringSettingName { get { return "connection-webcache"; } }

        public void SaveOrUpdate(CarRegistration carRegistration)
        {
            using (var connection = this.OpenConnection())
            {
                // IsSaved picks Update or Insert. Because the key is assigned, Insert writes the
                // caller's RegistrationNumber as it is.
                if (carRegistration.IsSaved())
                    connection.Update(carRegistration);
                else
                    connection.Insert(carRegistration);
            }
        }

        public CarRegistration this[string registrationNumber]
        {
            get
            {
                CarRegistration result;
                using (var connection = this.OpenConnection())
                {
                    // The registration number is passed as a parameter. FirstOrDefault gives null
                    // when no row exists, and Lookup treats that as not yet stored.
                    result = connection.Query<CarRegistration>(@"
                    select * 
                    from cs.carRegistrations 
                    where RegistrationNumber= @RegistrationNumber
                ", new { RegistrationNumber = registrationNumber }).FirstOrDefault();
                }

                if (result != null)
                {
                    // Stamps the returned object with the current UTC time on every read; nothing
                    // is written back here.
                    result.LastUpdated = DateTime.UtcNow;
                }

                return result;
            }
        }

        public IEnumerable<CarRegistration> All()
        {
            IEnumerable<CarRegistration> result;

            using (var connection = this.OpenConnection())
            {
                // ToList reads every row while the connection is still open.
                result = connection.Query<CarRegistration>(@"
                select * 
                from cs.carRegistrations 
            ").ToList();
            }

            return result;
        }
    }
}
