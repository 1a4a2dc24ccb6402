/*
 * A persisted row for one customer and one country, recording whether that country is selectable
 * and whether it is the default; the Dapper extensions mapper ties it to the
 * cs.DebtorCountryOption table.
 */
using DapperExtensions.Mapper;
using System;

namespace CustomerShop.Domain.Areas.Delivery.Model
{
    public class DebtorCountryOption
    {
        [Obsolete("Persistence only", true)]
        private DebtorCountryOption() { }

        public DebtorCountryOption(CountrySpecification country, int customerId)
        {
            // Lower-casing stores codes as "dk" rather than RegionInfo's "DK", which is the form
            // CountryService compares against when it picks the default.
            TwoLetterISORegionName = country.RegionInfo.TwoLetterISORegionName.ToLowerInvariant();
            CustomerId = customerId;
        }
        public int CustomerId { get; set; }

        public string TwoLetterISORegionName { get; set; }

        public bool IsDefault { get; set; }

        public bool IsSelectable { get; set; }
    }

    public class DebtorCountryOptionMapper : ClassMapper<DebtorCountryOption>
    {
        public DebtorCountryOptionMapper()
        {
            this.Schema("cs");
            this.Table("DebtorCountryOption");
            // The key is the pair of customer id and region code, both supplied by the caller
            // rather than generated.
            this.Map(i => i.CustomerId).Key(KeyType.Assigned);
            this.Map(i => i.TwoLetterISORegionName).Key(KeyType.Assigned);
            this.AutoMap();

        }
    }
}
