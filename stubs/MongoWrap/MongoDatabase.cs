// Replaces the legacy MongoDB driver's MongoDatabase: the collections and GridFS files of one database, in process.
using System.Collections.Concurrent;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver.GridFS;

namespace MongoDB.Driver
{
    public class MongoDatabase
    {
        readonly ConcurrentDictionary<string, List<BsonDocument>> _collections = new ConcurrentDictionary<string, List<BsonDocument>>();

        public MongoGridFS GridFS { get; } = new MongoGridFS();

        internal MongoCollection<T> GetCollection<T>(string name)
        {
            return new MongoCollection<T>(_collections.GetOrAdd(name, _ => new List<BsonDocument>()));
        }
    }
}
