using System.Globalization;
using System.IO;
using CustomerShop.Domain.Areas.Localization.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void Localized_reads_the_table_and_records_unknown_texts()
        {
            var service = LocalizationService.Instance(new CultureInfo("da-DK"));

            Assert.Equal("Monteres på værksted", service.Localized("Mounted in the workshop", "basket", "WorkshopMounting"));
            Assert.Equal("Priser er inkl. moms og miljøafgifter i denne shop.", service.Localized("Prices with VAT", "global", "With VAT no mounting"));

            Assert.Equal("Ny tekst", service.Localized("Ny tekst", "test", "Not in the table"));
            var generated = JObject.Parse(File.ReadAllText("generated_translations-da-DK.json"));
            Assert.Equal("Ny tekst", (string)generated["test"]["not_in_the_table"]["text"]);

            Assert.Equal("stilles i skuret", (string)JObject.Parse(service.Raw())["basket"]["deliveryinstruction_shed"]["text"]);
        }
    }
}
