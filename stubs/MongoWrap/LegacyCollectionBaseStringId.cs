// Replaces Lds.MongoWrap's LegacyCollectionBaseStringId<T>: a named collection of documents with string ids.
using System.Linq;
using Lds.MongoWrap.Interfaces;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace Lds.MongoWrap.CollectionBases
{
    public class LegacyCollectionBaseStringId<T> where T : class, IMongoEntity
    {
        public LegacyCollectionBaseStringId(string collectionName, LegacyMongoDb db)
        {
            Collection = db.Database.GetCollection<T>(collectionName);
        }

        public MongoCollection<T> Collection { get; }

        public IQueryable<T> Queryable => Collection.AsQueryable();

        /// <summary>
        /// Inserts or replaces the document by its id; an empty id gets a new ObjectId.
        /// </summary>
        public void Update(T entity)
        {
            if (string.IsNullOrEmpty(entity.Id))
                entity.Id = ObjectId.GenerateNewId().ToString();
            Collection.Save(entity.ToBsonDocument());
        }

        public void Delete(T entity)
        {
            Collection.Remove(entity.ToBsonDocument()["_id"]);
        }
    }
}
