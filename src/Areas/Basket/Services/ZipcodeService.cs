/*
 * Answers whether a zip code and country pair is reachable by bridge, using a fixed list of Danish
 * codes. Codes and countries are lowercased both when a Zipcode is built and on lookup, so the
 * match ignores case. No listed entry sets IsConnectedByBridge, so a listed code gives false and
 * any unlisted code gives true. For example, ("8305", "DK") matches Samsø and returns false, while
 * ("8000", "dk") finds nothing and returns true.
 */
using CustomerShop.Domain.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.Basket.Services
{
    public class ZipcodeService
    {
        /// <summary>
        /// An iterator, so every call builds new Zipcode objects.
        /// </summary>
        public IEnumerable<Zipcode> All()
        {
            yield return new Zipcode("4592", "Sejerø", "DK");
            yield return new Zipcode("5960", "Marstal", "DK");
            yield return new Zipcode("5970", "Ærøskøbing", "DK");
            yield return new Zipcode("5985", "Søby Ærø", "DK");
            yield return new Zipcode("6720", "Fanø", "DK");
            yield return new Zipcode("7884", "Fur", "DK");
            yield return new Zipcode("8305", "Samsø", "DK");
            yield return new Zipcode("8592", "Anholt", "DK");
            yield return new Zipcode("9940", "Læsø", "DK");
        }

        public bool IsConnectedByBridge(string code, string country)
        {
            // Empty input is rejected by ThrowIfEmpty before lowercasing. Lowercasing matches the
            // values stored by the Zipcode constructor.
            code = code.ThrowIfEmpty(nameof(code)).ToLowerInvariant();
            country = country.ThrowIfEmpty(nameof(country)).ToLowerInvariant();

            Zipcode zipcode = All().FirstOrDefault(i => i.Code == code && i.Country == country);
            // A code that is not in the list is treated as connected.
            if (zipcode == null)
                return true;

            return zipcode.IsConnectedByBridge;
        }
    }

    public class Zipcode
    {
        public string Code { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public bool IsConnectedByBridge { get; set; } = false;

        public Zipcode(string code, string city, string country)
        {
            // Code and country are stored lowercased. City keeps its case.
            Code = code.ThrowIfEmpty(nameof(code)).ToLowerInvariant();
            City = city.ThrowIfEmpty(nameof(city));
            Country = country.ThrowIfEmpty(nameof(country)).ToLowerInvariant();
        }
    }
}
