// Replaces the legacy MongoDB driver's MongoDB.Driver.Linq AsQueryable: LINQ to objects over the stored documents.
using System.Linq;

namespace MongoDB.Driver.Linq
{
    public static class LinqExtensionMethods
    {
        public static IQueryable<T> AsQueryable<T>(this MongoCollection<T> collection)
        {
            return collection.Documents().AsQueryable();
        }
    }
}
