// Replaces DapperExtensions' IDbConnection extensions: SQL built from the class map of T, run through Dapper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using DapperExtensions.Mapper;

namespace DapperExtensions
{
    public static class DapperExtensions
    {
        static readonly ConcurrentDictionary<Type, object> Maps = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// The open generic map type for entities whose assembly declares no ClassMapper of them.
        /// </summary>
        public static Type DefaultMapper { get; set; } = typeof(PluralizedAutoClassMapper<>);

        /// <summary>
        /// The ClassMapper of T declared in T's assembly, else DefaultMapper of T; made once.
        /// </summary>
        public static ClassMapper<T> GetMap<T>() where T : class
        {
            return (ClassMapper<T>)Maps.GetOrAdd(typeof(T), type =>
            {
                var mapperType = type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(ClassMapper<T>).IsAssignableFrom(t))
                                 ?? DefaultMapper.MakeGenericType(type);
                return Activator.CreateInstance(mapperType, true);
            });
        }

        public static void Insert<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            connection.Insert<T>(new[] { entity }, transaction, commandTimeout);
        }

        /// <summary>
        /// Empty Guid keys get a new Guid, written back to the entity, before the rows are inserted.
        /// </summary>
        public static void Insert<T>(this IDbConnection connection, IEnumerable<T> entities, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var map = GetMap<T>();
            var list = entities.ToList();
            foreach (var key in map.Properties.Where(p => p.KeyType == KeyType.Guid))
            {
                foreach (var entity in list.Where(e => (Guid)key.PropertyInfo.GetValue(e) == Guid.Empty))
                    key.PropertyInfo.SetValue(entity, Guid.NewGuid());
            }

            var columns = map.Properties.Where(p => !p.Ignored && !p.IsReadOnly).ToList();
            var sql = $"INSERT INTO {Table(map)} ({string.Join(", ", columns.Select(p => Quote(p.ColumnName)))}) VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))})";
            foreach (var entity in list)
                connection.Execute(sql, Parameters(columns, entity), transaction, commandTimeout);
        }

        /// <summary>
        /// True when a row with the entity's key was changed.
        /// </summary>
        public static bool Update<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var map = GetMap<T>();
            var columns = map.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType == KeyType.NotAKey);
            var keys = map.Properties.Where(p => p.KeyType != KeyType.NotAKey);
            var sql = $"UPDATE {Table(map)} SET {string.Join(", ", columns.Select(p => $"{Quote(p.ColumnName)} = @{p.Name}"))}" +
                      $" WHERE {string.Join(" AND ", keys.Select(p => $"({Quote(p.ColumnName)} = @{p.Name})"))}";
            return connection.Execute(sql, Parameters(map.Properties.Where(p => !p.Ignored && !p.IsReadOnly), entity), transaction, commandTimeout) > 0;
        }

        /// <summary>
        /// All rows, or those whose field matches the predicate.
        /// </summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, IFieldPredicate predicate = null, IDbTransaction transaction = null, int? commandTimeout = null, bool buffered = false) where T : class
        {
            var map = GetMap<T>();
            var sql = Select(map);
            var parameters = new DynamicParameters();
            if (predicate != null)
            {
                var column = map.Properties.Single(p => p.Name == predicate.PropertyName).ColumnName;
                sql += $" WHERE ({Quote(column)} {(predicate.Not ? "<>" : "=")} @p0)";
                parameters.Add("p0", predicate.Value);
            }
            return connection.Query<T>(sql, parameters, transaction, buffered, commandTimeout);
        }

        /// <summary>
        /// The entity with this key, or null.
        /// </summary>
        public static T Get<T>(this IDbConnection connection, object id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var map = GetMap<T>();
            var key = map.Properties.Single(p => p.KeyType != KeyType.NotAKey);
            var sql = $"{Select(map)} WHERE ({Quote(key.ColumnName)} = @p0)";
            var parameters = new DynamicParameters();
            parameters.Add("p0", id);
            return connection.Query<T>(sql, parameters, transaction, true, commandTimeout).SingleOrDefault();
        }

        static string Select<T>(ClassMapper<T> map) where T : class
        {
            var columns = map.Properties.Where(p => !p.Ignored).Select(p => $"{Quote(p.ColumnName)} AS {Quote(p.Name)}");
            return $"SELECT {string.Join(", ", columns)} FROM {Table(map)}";
        }

        static string Table<T>(ClassMapper<T> map) where T : class
        {
            return string.IsNullOrEmpty(map.SchemaName) ? Quote(map.TableName) : $"{Quote(map.SchemaName)}.{Quote(map.TableName)}";
        }

        /// <summary>
        /// The mapped values by property name; an entity that is itself a sequence (Order, OrderLine)
        /// would be taken by Dapper as a list of parameter sets.
        /// </summary>
        static DynamicParameters Parameters(IEnumerable<PropertyMap> columns, object entity)
        {
            var parameters = new DynamicParameters();
            foreach (var p in columns)
                parameters.Add(p.Name, p.PropertyInfo.GetValue(entity));
            return parameters;
        }

        static string Quote(string name)
        {
            return "[" + name + "]";
        }
    }
}
