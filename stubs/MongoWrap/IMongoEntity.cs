// Replaces Lds.MongoWrap's IMongoEntity: a document with a string id.
namespace Lds.MongoWrap.Interfaces
{
    public interface IMongoEntity
    {
        string Id { get; set; }
    }
}
