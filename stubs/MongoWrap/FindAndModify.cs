// Replaces the legacy MongoDB driver's FindAndModify arguments and result.
using MongoDB.Bson;

namespace MongoDB.Driver
{
    public interface IMongoQuery
    {
    }

    public interface IMongoUpdate
    {
    }

    public enum FindAndModifyDocumentVersion
    {
        Original,
        Modified
    }

    /// <summary>
    /// Lacks the driver's SortBy, Fields and Upsert options.
    /// </summary>
    public class FindAndModifyArgs
    {
        public IMongoQuery Query { get; set; }
        public IMongoUpdate Update { get; set; }
        public FindAndModifyDocumentVersion VersionReturned { get; set; }
    }

    public class FindAndModifyResult
    {
        internal FindAndModifyResult(BsonDocument document)
        {
            ModifiedDocument = document;
        }

        public BsonDocument ModifiedDocument { get; }
    }
}
