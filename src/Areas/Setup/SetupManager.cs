/*
 * Stores and loads per-customer settings as an append-only log. Set serializes a setting to JSON
 * and inserts a new SettingChangeCommand named after the setting's type. Get fetches the latest
 * command per name for the customer, picks the one named for T and deserializes it. When there is
 * no such command, or it cannot be read, Get returns new T(). Set returns the manager, so calls
 * can be chained.
 */
using CustomerShop.Domain.Areas.Setup.Queries;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Utilities.JSON;
using System;
using System.Diagnostics;
using System.Linq;
using CustomerShop.Domain.Areas.Setup.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CustomerShop.Domain.Areas.Setup
{
    public class SetupManager
    {
        /// <summary>
        /// TypeNameHandling.Objects embeds a type name in every serialized object, written through
        /// ShortNameSerializationBinder. Properties are camel-cased. Lazy builds the settings once,
        /// on first use.
        /// </summary>
        private static readonly Lazy<JsonSerializerSettings> SerializationSettings = new Lazy<JsonSerializerSettings>(() => new JsonSerializerSettings
                                                                                                                            {
                                                                                                                                TypeNameHandling = TypeNameHandling.Objects,
                                                                                                                                Binder = new ShortNameSerializationBinder<ISetting>(),
                                                                                                                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                                                                                                                            });
        public SetupManager Set<T>(T setting, int customerId) where T : ISetting
        {
            // The short type name is the storage key, for example SearchModeSetting stored as
            // searchmodesetting.
            var name = typeof(T).Name;
            var command = new SettingChangeCommand
            {
                CustomerId = customerId,
                Name = name.ToLowerInvariant(),
                JSON = JsonConvert.SerializeObject(setting, SerializationSettings.Value)
            };

            new DapperRepository().Add(command);

            return this;
        }

        public T Get<T>(int customerId) where T : ISetting, new()
        {
            var name = typeof(T).Name;
            var commands = new DapperRepository().Query(new LatestCommandsByCustomerIdQuery(customerId));
            // The comparison ignores case, so the raw type name matches the lowercased name that
            // Set stored.
            var command = commands.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.InvariantCultureIgnoreCase));
            T result;
            try
            {
                // Deserialization uses Json.NET's default settings, not SerializationSettings.
                // Camel-cased names still bind because Json.NET matches property names without
                // regard to case.
                result = command != null ? JsonConvert.DeserializeObject<T>(command.JSON) : new T();
            }
            catch (Exception ex)
            {
                // Failures while deserializing, such as malformed stored JSON, are traced and
                // replaced by defaults. Database errors from the query above are not caught and
                // propagate.
                Trace.WriteLine(ex);
                result = new T();
            }
            return result;
        }
    }
}
