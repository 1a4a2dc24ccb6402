/*
 * Base class for data access whose subclasses name a connection string setting. Each call opens a
 * new SQL connection or LINQ to SQL DataContext, runs one query and disposes it, so no connection
 * outlives a call. IQuery objects that implement ICachable go through the process-wide ASP.NET
 * runtime cache. Other queries run directly. The Cached helpers give subclasses keyed caching in
 * that same cache, and Dispose has nothing to release.
 */
namespace CustomerShop.Domain.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Linq;
    using System.Data.SqlClient;
    using System.Linq;
    using Areas.Versioning;
    using Dapper;
    using DapperExtensions;
    using DapperExtensions.Mapper;
    using Queries;
    using Utilities;

    public abstract class Repository : IDisposable
    {
        private const string SpFormattingString = "exec {0} {1}";
        protected abstract string ConnectionStringSettingName { get; }

        /// <summary>
        /// Read from configuration on every call. A missing setting name makes the indexer return
        /// null, which fails on the ConnectionString access. The application name carries the
        /// current version, so server-side sessions show which build opened them.
        /// </summary>
        private string ConnectionString()
        {
            var connectionString =
                System.Configuration.ConfigurationManager.ConnectionStrings[this.ConnectionStringSettingName]
                    .ConnectionString;
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString)
                                              {
                                                  ApplicationName = "DrabeLix (L) " + Areas.Versioning.Version.Current
                                              };
            return connectionStringBuilder.ConnectionString;
        }

        protected System.Web.Caching.Cache Cache
        {
            get { return System.Web.HttpRuntime.Cache; }
        }

        public virtual TEntity Query<TEntity>(IQuery<TEntity> query)
        {
            var cacheable = query as ICachable<TEntity>;
            if (cacheable != null)
            {
                // The key and maximum age come from the query, and execution only happens through
                // the factory. The result check is null unless the query also implements
                // ICheckCachedResult.
                return Cache.Ensure(cacheable.CacheKey, cacheable.MaxAge, () => this.Execute(query),
                    (query as ICheckCachedResult<TEntity>)?.SatisfactoryResult);
            }

            return this.Execute(query);
        }

        /// <summary>
        /// The connection is disposed as soon as Execute returns, so a query must read all its rows
        /// before returning; the queries here do this with ToList.
        /// </summary>
        private TEntity Execute<TEntity>(IQuery<TEntity> query)
        {
            using (var connection = this.OpenConnection())
            {
                return query.Execute(connection);
            }
        }

        /// <summary>
        /// Deferred loading is off and the command timeout is 300 seconds. The connection is opened
        /// here so the caller receives a ready context.
        /// </summary>
        private DataContext OpenDataContext()
        {
            var dataContext = new DataContext(this.ConnectionString())
                                  {
                                      DeferredLoadingEnabled = false,
                                      CommandTimeout = (int) TimeSpan.FromMinutes(5).TotalSeconds
                                  };
            if (dataContext.Connection.State != ConnectionState.Open)
                dataContext.Connection.Open();
            return dataContext;
        }

        protected IDbConnection OpenConnection()
        {
            // Sets the global DapperExtensions mapper on every open, which affects all
            // DapperExtensions use in the process.
            DapperExtensions.DefaultMapper = typeof(PluralizedAutoClassMapper<>);
            var connection = new SqlConnection(this.ConnectionString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// ToList runs inside the using block so the rows are read before the context is disposed.
        /// </summary>
        protected IEnumerable<T> QueryInline<T>(string queryName, params object[] parameters)
        {
            IList<T> list;
            using (var dataContext = this.OpenDataContext())
            {
                list = dataContext.ExecuteQuery<T>(queryName, parameters).ToList();
            }
            return list;
        }

        /// <summary>
        /// Builds a parameterless stored procedure call, e.g. "MyProc" becomes "exec MyProc ".
        /// </summary>
        protected IEnumerable<T> Query<T>(string queryName)
        {
            IList<T> list;
            using (var dataContext = this.OpenDataContext())
            {
                list =
                    dataContext.ExecuteQuery<T>(string.Format(SpFormattingString, queryName, string.Empty), new object[] { })
                        .ToList();
            }
            return list;
        }

        protected internal void Query(string query, object[] parameters)
        {
            using (var dataContext = this.OpenDataContext())
            {
                dataContext.ExecuteQuery<object>(query, parameters);
            }
        }

        protected T Cached<T>(string key, Func<T> func, TimeSpan absoluteExpirationIn) where T : class
            => Cached(key, func, DateTime.UtcNow.Add(absoluteExpirationIn));

        /// <summary>
        /// A hit needs the cached entry to be a T. A null result from the factory is not stored, so
        /// the factory runs again on the next call. Cache.Add keeps any entry another request
        /// stored first and does not replace it.
        /// </summary>
        protected T Cached<T>(string key, Func<T> func, DateTime absoluteExpiration) where T : class
        {
            var cached = this.Cache[key] as T;
            if (cached != null)
            {
                return cached;
            }

            cached = func.Invoke();
            if (cached == null)
            {
                return default(T);
            }

            this.Cache.Add(key, cached, null, absoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
            return cached;
        }

        /// <summary>
        /// With no absolute expiration the entry stays until the cache evicts it or something
        /// removes it.
        /// </summary>
        protected T Cached<T>(string key, Func<T> func) where T : class
        {
            return this.Cached(key, func, System.Web.Caching.Cache.NoAbsoluteExpiration);
        }

        public void Dispose()
        {
        }
    }
}
