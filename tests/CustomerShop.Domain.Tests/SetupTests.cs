/*
 * Checks that SetupManager returns, per customer and per setting kind, the most recently stored
 * value. It also checks that a customer falls back to the defaults when nothing is stored, or when
 * only unreadable JSON is stored.
 */
using System;
using System.Linq;
using CustomerShop.Domain.Areas.Delivery.Model;
using CustomerShop.Domain.Areas.SearchMode;
using CustomerShop.Domain.Areas.Setup;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class SetupTests
    {
        public SetupTests()
        {
            Db.Start();
        }

        [Fact]
        public void The_latest_stored_setting_of_each_kind_wins()
        {
            var manager = new SetupManager();
            var first = new DeliveryAddresses();
            first.Add(Guid.NewGuid(), new Address { Name = "Lager", City = "Vejle" });
            var latest = new DeliveryAddresses();
            var id = Guid.NewGuid();
            latest.Add(id, new Address { Name = "Værksted", Address1 = "Havnegade 4", Zipcode = "7100", City = "Vejle" });

            // The two kinds are stored interleaved for customer 1010, so each Get must pick the
            // newest value of its own kind rather than the newest row overall.
            manager.Set(new SearchModeSetting { StartWith = Mode.AdvancedSearch }, 1010)
                .Set(first, 1010)
                .Set(new SearchModeSetting { StartWith = Mode.SimpleSearch, EnableSimpleSearch = true, EnableAdvancedSearch = false }, 1010)
                .Set(latest, 1010);

            var searchMode = manager.Get<SearchModeSetting>(1010);
            Assert.Equal(Mode.SimpleSearch, searchMode.StartWith);
            Assert.True(searchMode.EnableSimpleSearch);
            Assert.False(searchMode.EnableAdvancedSearch);
            // Single shows that the latest DeliveryAddresses replaces the earlier one rather than
            // merging with it; each entry pairs the id with its address.
            var address = manager.Get<DeliveryAddresses>(1010).Addresses.Single();
            Assert.Equal(id, address.Item1);
            Assert.Equal("Værksted", address.Item2.Name);
            Assert.Equal("Havnegade 4", address.Item2.Address1);
            Assert.Equal("7100", address.Item2.Zipcode);
        }

        [Fact]
        public void A_customer_with_no_or_unreadable_settings_gets_the_defaults()
        {
            // The stored JSON for 1012 stops after its first key, so it cannot be parsed; 1011 has
            // no row at all.
            Db.Execute("insert into cs.SettingChangeCommands (CommandId, CustomerId, Name, JSON, Created) values (@id, 1012, 'searchmodesetting', '{\"startWith\": ', @created)",
                new { id = Guid.NewGuid(), created = DateTime.UtcNow });

            // Both customers are expected to get the same defaults: start in advanced search, with
            // advanced search on and simple search off.
            foreach (var customerId in new[] { 1011, 1012 })
            {
                var searchMode = new SetupManager().Get<SearchModeSetting>(customerId);
                Assert.Equal(Mode.AdvancedSearch, searchMode.StartWith);
                Assert.True(searchMode.EnableAdvancedSearch);
                Assert.False(searchMode.EnableSimpleSearch);
            }
            Assert.Empty(new SetupManager().Get<DeliveryAddresses>(1011).Addresses);
        }
    }
}
