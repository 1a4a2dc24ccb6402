/*
 * Decides which countries a customer may deliver to and which one is the default. It combines a
 * fixed built-in list of four country specifications with the customer's stored option rows.
 * Lookups by two-letter code go through the indexer, which reads a static case-insensitive
 * dictionary built from that list. Each read opens its own connection, and when nothing suitable
 * is stored the read falls back to the "dk" entry. EnsureDebtorsSettings inserts the built-in
 * countries the customer lacks, and GetOptions calls it before reading the rows.
 */
using CustomerShop.Domain.Areas.Delivery.Model;
using CustomerShop.Domain.Areas.Delivery.Queries;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Infrastructure.Database;
using DapperExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CustomerShop.Domain.Areas.Delivery.Services
{
    public class CountryService
    {
        private readonly int _customerId;

        public CountryService(int customerId)
        {
            _customerId = customerId;
        }

        private static readonly Func<IDbConnection> ConnectionFactorySync = () => DbExtensions.ConnectSync();

        private static readonly Func<CancellationToken, Task<IDbConnection>> ConnectionFactory = async token => await DbExtensions.Connect(token);

        /// <summary>
        /// Built on first use and shared by all instances; the case-insensitive comparer lets "dk"
        /// find the entry that RegionInfo reports as "DK".
        /// </summary>
        private static readonly Lazy<IDictionary<string, CountrySpecification>> GetAllDictionary
            = new Lazy<IDictionary<string, CountrySpecification>>(
                () => GetAll().ToDictionary(
                    k => k.RegionInfo.TwoLetterISORegionName,
                    StringComparer.InvariantCultureIgnoreCase));

        public async Task<CountrySpecification> DecideCurrent(CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetDefault(cancellationToken);
        }

        private static IEnumerable<CountrySpecification> GetAll()
        {
            // A country added here becomes known to the indexer, and EnsureDebtorsSettings then
            // inserts a row for it.
            yield return new CountrySpecification(new RegionInfo("dk"), CustomerVATGroupCode.National);
            yield return new CountrySpecification(new CustomRegion("se", "Sverige"), CustomerVATGroupCode.InsideEU);
            yield return new CountrySpecification(new RegionInfo("gl"), CustomerVATGroupCode.OutsideEU);
            yield return new CountrySpecification(new RegionInfo("no"), CustomerVATGroupCode.OutsideEU);
        }

        public async Task<CountrySpecification> GetDefault(CancellationToken cancellationToken = default(CancellationToken))
        {

            var debtorsCountries = await GetDebtorCountryOptions(cancellationToken);

            // The first row that is both selectable and default wins. For example, rows dk
            // (selectable only) and se (selectable and default) yield the se specification. A
            // stored code outside the built-in list makes the indexer return null.
            var storedDefault = debtorsCountries.FirstOrDefault(l => l.IsSelectable && l.IsDefault);

            if (storedDefault != null)
            {
                return this[storedDefault.TwoLetterISORegionName.Trim()];
            }

            return this["dk"];
        }

        public CountrySpecification GetDefaultSync()
        {

            var debtorsCountries = GetDebtorCountryOptionsSync();

            var storedDefault = debtorsCountries.FirstOrDefault(l => l.IsSelectable && l.IsDefault);

            if (storedDefault != null)
            {
                return this[storedDefault.TwoLetterISORegionName.Trim()];
            }

            return this["dk"];
        }

        public async Task<CountrySpecification> GetAvailable(string twoLetterISORegionName, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(twoLetterISORegionName)) return null;

            var availableSpecs = await GetAvailable(cancellationToken);
            // Both sides are trimmed and compared ignoring case, so " SE " matches the se
            // specification; a blank code returns null before any database call.
            return availableSpecs.FirstOrDefault(i => string.Equals(i.RegionInfo.TwoLetterISORegionName.Trim(), twoLetterISORegionName.Trim(), StringComparison.InvariantCultureIgnoreCase));
        }

        public async Task<IEnumerable<CountrySpecification>> GetAvailable(CancellationToken cancellationToken = default(CancellationToken)) 
        {
            var debtorsCountries = await GetDebtorCountryOptions(cancellationToken);
            var available = debtorsCountries.Where(i => i.IsSelectable).ToList();
            // With no selectable rows, including a customer with no rows at all, only the "dk"
            // specification is offered.
            if (!available.Any()) return new[] { this["dk"] };

            return available.Where(i => i.IsSelectable).Select(i => this[i.TwoLetterISORegionName.Trim()]);
        }

        internal async Task<IEnumerable<Tuple<CountrySpecification, DebtorCountryOption>>> GetOptions(CancellationToken cancellationToken = default(CancellationToken))
        {
            await EnsureDebtorsSettings(cancellationToken);
            var options = await GetDebtorCountryOptions(cancellationToken);
            // Rows whose code is not in the built-in list are paired with a null specification.
            return options.Select(i => Tuple.Create(this[i.TwoLetterISORegionName], i));
        }

        private IEnumerable<DebtorCountryOption> GetDebtorCountryOptionsSync()
        {
            using (var connection = ConnectionFactorySync())
            {
                return connection.Query(new DebtorCountryOptionsByDebtorQuery(_customerId)).ToList();

            }
        }

        private async Task<IEnumerable<DebtorCountryOption>> GetDebtorCountryOptions(CancellationToken cancellationToken)
        {
            using (var connection = await ConnectionFactory(cancellationToken))
            {
                return connection.Query(new DebtorCountryOptionsByDebtorQuery(_customerId)).ToList();
            }
        }

        public async Task<CountryService> EnsureDebtorsSettings(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await ConnectionFactory(cancellationToken))
            {
                // Stored codes are trimmed and compared ignoring case, so a stored "dk" counts as
                // present for RegionInfo's "DK".
                var existing = connection.Query(new DebtorCountryOptionsByDebtorQuery(_customerId)).ToDictionary(l => l.TwoLetterISORegionName.Trim(), StringComparer.InvariantCultureIgnoreCase);

                var missing = GetAll().Where(c => !existing.ContainsKey(c.RegionInfo.TwoLetterISORegionName)).Select(c => new DebtorCountryOption(c, _customerId)).ToList();

                // A default is set only when no stored row is default and "dk" itself is among the
                // rows being inserted. A new customer gets four rows, with only dk marked default
                // and selectable. A customer who already holds a non-default dk row gets no
                // default.
                if (!existing.Any(option => option.Value.IsDefault))
                {
                    var dk = missing.FirstOrDefault(i => i.TwoLetterISORegionName == "dk");
                    if (dk != null)
                    {
                        dk.IsDefault = true;
                        dk.IsSelectable = true;
                    }
                }

                // Every other inserted row keeps both flags false.
                connection.Insert(missing.AsEnumerable());
            }

            return this;
        }

        public CountrySpecification this[string twoLetterISORegionName]
        {
            get
            {
                // Blank or unknown codes return null; surrounding spaces are ignored.
                if (string.IsNullOrWhiteSpace(twoLetterISORegionName)) return null;
                return GetAllDictionary.Value.ContainsKey(twoLetterISORegionName.Trim()) ? GetAllDictionary.Value[twoLetterISORegionName.Trim()] : null;
            }
        }

        /// <summary>
        /// A RegionInfo whose NativeName is replaced by the supplied string; the "se" entry uses
        /// it.
        /// </summary>
        private class CustomRegion : RegionInfo
        {
            public CustomRegion(string name, string nativeName) : base(name)
            {
                NativeName = nativeName;
            }

            public CustomRegion(int culture) : base(culture)
            {
                
            }

            public override string NativeName { get; }
        }
    }
}
