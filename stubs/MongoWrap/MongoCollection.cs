// Replaces the legacy MongoDB driver's MongoCollection<T>: documents kept as BSON, read back through BsonSerializer.
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    public class MongoCollection<TDefaultDocument>
    {
        readonly List<BsonDocument> _documents;

        internal MongoCollection(List<BsonDocument> documents)
        {
            _documents = documents;
        }

        /// <summary>
        /// Applies the update to the first document the query matches; returns that document as
        /// the args ask (before or after the update), or null when none matches.
        /// </summary>
        public FindAndModifyResult FindAndModify(FindAndModifyArgs args)
        {
            var query = (Builders.QueryBuilder)args.Query;
            var update = (Builders.UpdateBuilder)args.Update;
            lock (_documents)
            {
                var document = _documents.FirstOrDefault(query.Matches);
                if (document == null)
                    return new FindAndModifyResult(null);
                var original = document.DeepClone().AsBsonDocument;
                update.Apply(document);
                return new FindAndModifyResult(args.VersionReturned == FindAndModifyDocumentVersion.Modified ? document.DeepClone().AsBsonDocument : original);
            }
        }

        internal void Save(BsonDocument document)
        {
            lock (_documents)
            {
                var index = _documents.FindIndex(d => d["_id"].Equals(document["_id"]));
                if (index < 0)
                    _documents.Add(document);
                else
                    _documents[index] = document;
            }
        }

        internal void Remove(BsonValue id)
        {
            lock (_documents)
                _documents.RemoveAll(d => d["_id"].Equals(id));
        }

        /// <summary>
        /// Each enumeration reads the stored documents anew, as a query to the server would.
        /// </summary>
        internal IEnumerable<TDefaultDocument> Documents()
        {
            List<BsonDocument> snapshot;
            lock (_documents)
                snapshot = _documents.Select(d => d.DeepClone().AsBsonDocument).ToList();
            foreach (var document in snapshot)
                yield return BsonSerializer.Deserialize<TDefaultDocument>(document);
        }
    }
}
