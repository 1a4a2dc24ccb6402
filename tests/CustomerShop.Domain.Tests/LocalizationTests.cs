/*
 * Checks how localized texts are looked up, how unknown texts are written to
 * generated_translations-da-DK.json, and how amounts are marked up with the currency of the
 * debtor's language.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Localization.Extensions;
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
            // Both lookups take the text, a section and a key, and the Danish table wins over the
            // given text when the key is known.
            var service = LocalizationService.Instance(new CultureInfo("da-DK"));

            Assert.Equal("Monteres på værksted", service.Localized("Mounted in the workshop", "basket", "WorkshopMounting"));
            Assert.Equal("Priser er inkl. moms og miljøafgifter i denne shop.", service.Localized("Prices with VAT", "global", "With VAT no mounting"));

            // An unknown key returns the text it was given and records it. The key is stored
            // lower-cased with spaces as underscores: "Not in the table" becomes not_in_the_table.
            Assert.Equal("Ny tekst", service.Localized("Ny tekst", "test", "Not in the table"));
            var generated = JObject.Parse(File.ReadAllText("generated_translations-da-DK.json"));
            Assert.Equal("Ny tekst", (string)generated["test"]["not_in_the_table"]["text"]);

            // Raw returns the table as JSON, with keys in the same lower-case, underscored form.
            Assert.Equal("stilles i skuret", (string)JObject.Parse(service.Raw())["basket"]["deliveryinstruction_shed"]["text"]);
        }

        [Fact]
        public void Money_marks_up_an_amount_for_the_page_and_for_mail()
        {
            var context = new DebtorContext { DebtorSetting = new DebtorSetting { Language = "da-DK" } };

            // Html5 with true wraps the symbol and the amount in spans joined by &nbsp;. Mail with
            // false uses an inline font size and no space. The amount string is passed through
            // unchanged.
            Assert.Equal("<span class=currencySymbol>DKK</span>&nbsp;<span name=amount>1.234,50</span>", "1.234,50".Money(Compability.Html5, true, context).ToString());
            Assert.Equal("<span style='font-size:10px'>DKK</span>1.234,50", "1.234,50".Money(Compability.Mail, false, context).ToString());

            // Only the language changes, and the currency follows it: DKK becomes SEK.
            context.DebtorSetting.Language = "sv-SE";
            Assert.Equal("<span class=currencySymbol>SEK</span>&nbsp;<span name=amount>1 234,50</span>", "1 234,50".Money(Compability.Html5, true, context).ToString());
            Assert.Equal("<span style='font-size:10px'>SEK</span>1 234,50", "1 234,50".Money(Compability.Mail, false, context).ToString());
        }

        [Fact]
        public void Unknown_texts_of_parallel_requests_are_each_recorded_once_under_their_key()
        {
            // Deleting the file first means every entry read below was recorded by this test.
            File.Delete("generated_translations-da-DK.json");
            var service = LocalizationService.Instance(new CultureInfo("da-DK"));
            var texts = Enumerable.Range(1, 8).Select(i => $"Pris {i} (inkl. moms)").ToList();

            Parallel.ForEach(texts, text => service.Localized(text, "parallel", text));
            // A repeat of an already recorded text must not add a second entry.
            service.Localized(texts[0], "parallel", texts[0]);

            var generated = JObject.Parse(File.ReadAllText("generated_translations-da-DK.json"));
            // The keys follow the same rule as above: "Pris 1 (inkl. moms)" becomes
            // pris_1_(inkl_moms). A lost entry would show as null, failing the comparison.
            Assert.Equal(texts, texts.Select(t => (string)generated["parallel"][t.Replace(" ", "_").Replace(".", "").ToLowerInvariant()]?["text"]));
            Assert.Equal(new[] { "parallel" }, generated.Properties().Select(p => p.Name));
        }
    }
}
