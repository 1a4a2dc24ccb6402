// Replaces Lds.MongoWrap's LegacyMongoDb: opens a database of the in-process document store.
using System.Collections.Concurrent;
using MongoDB.Driver;

namespace Lds.MongoWrap
{
    public class LegacyMongoDb
    {
        // The data lives as long as the process, one database per connection string and name.
        static readonly ConcurrentDictionary<string, MongoDatabase> Databases = new ConcurrentDictionary<string, MongoDatabase>();

        public LegacyMongoDb(string connectionString, string databaseName)
        {
            Database = Databases.GetOrAdd(connectionString + "|" + databaseName, _ => new MongoDatabase());
        }

        public MongoDatabase Database { get; }
    }
}
