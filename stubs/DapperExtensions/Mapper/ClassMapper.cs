// Replaces DapperExtensions.Mapper's ClassMapper<T>: the schema, table and column map of an entity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DapperExtensions.Mapper
{
    public class ClassMapper<T> where T : class
    {
        public ClassMapper()
        {
            Properties = new List<PropertyMap>();
        }

        public string SchemaName { get; private set; }

        public string TableName { get; private set; }

        public IList<PropertyMap> Properties { get; }

        protected void Schema(string schemaName)
        {
            SchemaName = schemaName;
        }

        protected void Table(string tableName)
        {
            TableName = tableName;
        }

        protected PropertyMap Map(Expression<Func<T, object>> expression)
        {
            var map = new PropertyMap(Member.Of(expression));
            Properties.Add(map);
            return map;
        }

        /// <summary>
        /// Maps the public read-write properties not mapped yet, by name. A map without a key takes
        /// the property named Id, else the one named after the class with Id, as its key.
        /// </summary>
        protected void AutoMap()
        {
            foreach (var property in typeof(T).GetProperties())
            {
                if (property.GetSetMethod(true) != null && Properties.All(p => p.Name != property.Name))
                    Properties.Add(new PropertyMap(property));
            }

            if (Properties.Any(p => p.KeyType != KeyType.NotAKey))
                return;
            var key = Properties.FirstOrDefault(p => p.Name == "Id") ?? Properties.FirstOrDefault(p => p.Name == typeof(T).Name + "Id");
            if (key != null)
                key.Key(key.PropertyInfo.PropertyType == typeof(Guid) ? KeyType.Guid : KeyType.Assigned);
        }
    }
}
