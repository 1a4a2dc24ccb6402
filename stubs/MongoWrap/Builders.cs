// Replaces the legacy MongoDB driver's Builders.Query and Builders.Update<T> (EQ and Set only).
using System;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver.Builders
{
    public static class Query
    {
        public static IMongoQuery EQ(string name, BsonValue value)
        {
            return new QueryBuilder(name, value);
        }
    }

    public class QueryBuilder : IMongoQuery
    {
        readonly string _name;
        readonly BsonValue _value;

        internal QueryBuilder(string name, BsonValue value)
        {
            _name = name;
            _value = value;
        }

        /// <summary>
        /// Only a top-level element is compared, so a dotted name such as "a.b" matches nothing,
        /// unlike MongoDB, which follows the path.
        /// </summary>
        internal bool Matches(BsonDocument document)
        {
            return document.TryGetValue(_name, out var value) && value.Equals(_value);
        }
    }

    public static class Update<TDocument>
    {
        /// <summary>
        /// Sets the member's element to the value as the document's class map serializes it.
        /// </summary>
        public static IMongoUpdate Set<TMember>(Expression<Func<TDocument, TMember>> memberExpression, TMember value)
        {
            var memberName = ((MemberExpression)memberExpression.Body).Member.Name;
            var memberMap = BsonClassMap.LookupClassMap(typeof(TDocument)).GetMemberMap(memberName);
            var wrapper = new BsonDocument();
            using (var writer = new BsonDocumentWriter(wrapper))
            {
                writer.WriteStartDocument();
                writer.WriteName("value");
                memberMap.GetSerializer().Serialize(BsonSerializationContext.CreateRoot(writer), value);
                writer.WriteEndDocument();
            }
            return new UpdateBuilder(memberMap.ElementName, wrapper["value"]);
        }
    }

    public class UpdateBuilder : IMongoUpdate
    {
        readonly string _name;
        readonly BsonValue _value;

        internal UpdateBuilder(string name, BsonValue value)
        {
            _name = name;
            _value = value;
        }

        internal void Apply(BsonDocument document)
        {
            document[_name] = _value;
        }
    }
}
