/*
 * Opens SQL Server connections from the "connection-webcache" connection string, either
 * asynchronously or synchronously, and adds IDbConnection extensions for batch updates, query
 * objects and units of work. Both connect methods set the process-wide DapperExtensions default
 * mapper, check the setting, and stamp the application name with the current version before
 * opening. Cachable queries share results through the ASP.NET runtime cache. Updates run inside
 * the transaction of a unit of work that StartUnitOfWork creates.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using DapperExtensions;
using DapperExtensions.Mapper;
using CustomerShop.Domain.Areas.Versioning;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using Version = CustomerShop.Domain.Areas.Versioning.Version;

namespace CustomerShop.Domain.Infrastructure.Database
{
    public static class DbExtensions
    {
        /// <summary>
        /// This is the process-wide runtime cache, so cached query results are shared across all
        /// connections and requests.
        /// </summary>
        static Cache Cache => HttpRuntime.Cache;

        public static async Task<IDbConnection> Connect(CancellationToken cancellationToken)
        {
            // This sets a static on every call, so it is in place before any DapperExtensions
            // mapping runs on the new connection.
            DapperExtensions.DapperExtensions.DefaultMapper = typeof(PluralizedAutoClassMapper<>);

            var connectionSetting = ConfigurationManager.ConnectionStrings["connection-webcache"];
            // The null-conditional check throws for a missing entry as well as for a blank value,
            // and the message shows the working directory to help locate the config file.
            if (string.IsNullOrWhiteSpace(connectionSetting?.ConnectionString))
                throw new ConfigurationErrorsException(
                    $"Expected connection-string 'connection-webcache' to be set, current dir is {Environment.CurrentDirectory}");

            // The builder keeps every configured setting and only replaces ApplicationName.
            var builder = new SqlConnectionStringBuilder(connectionSetting.ConnectionString)
            {
                ApplicationName = $"DrabeLix (D) {Version.Current}"
            };

            var connection = new SqlConnection(builder.ConnectionString);
            // The returned connection is already open, and the caller owns it and must dispose it.
            await connection.OpenAsync(cancellationToken);
            return connection;
        }

        public static IDbConnection ConnectSync()
        {
            DapperExtensions.DapperExtensions.DefaultMapper = typeof(PluralizedAutoClassMapper<>);

            var connectionSetting = ConfigurationManager.ConnectionStrings["connection-webcache"];
            if (string.IsNullOrWhiteSpace(connectionSetting?.ConnectionString))
                throw new ConfigurationErrorsException(
                    $"Expected connection-string 'connection-webcache' to be set, current dir is {Environment.CurrentDirectory}");

            var builder = new SqlConnectionStringBuilder(connectionSetting.ConnectionString)
            {
                ApplicationName = $"DrabeLix (D) {Version.Current}"
            };

            var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Entities are updated one at a time, in order, using the unit of work's transaction.
        /// After one update returns false, the later entities are skipped but the loop still runs
        /// to the end. An empty sequence returns true. For example, with three entities where the
        /// second update returns false, the first two are updated, the third is skipped, and the
        /// result is false.
        /// </summary>
        public static async Task<bool> UpdateManyAsync<TEntity>(this IDbConnection connection, IEnumerable<TEntity> entitties, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default(CancellationToken)) where TEntity : class
        {
            var result = true;
            foreach (var entity in entitties)
            {
                if (result)
                    result = await Task.Run(() => connection.Update(entity, unitOfWork.Transaction), cancellationToken);
            }
            return result;
        }

        /// <summary>
        /// A query that implements ICachable is handed to Cache.Ensure with its own CacheKey and
        /// MaxAge. Any other query runs against the connection on every call.
        /// </summary>
        public static TEntity Query<TEntity>(this IDbConnection connection, IQuery<TEntity> query)
        {
            Func<TEntity> execute = () => query.Execute(connection);
            var cachableQuery = query as ICachable<TEntity>;
            if (cachableQuery != null)
                return Cache.Ensure(cachableQuery.CacheKey, cachableQuery.MaxAge, execute);
            return execute.Invoke();
        }

        /// <summary>
        /// The isolation level defaults to ReadCommitted.
        /// </summary>
        public static IUnitOfWork StartUnitOfWork(this IDbConnection connection, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            return new UnitOfWork(connection, isolationLevel);
        }
    }
}
