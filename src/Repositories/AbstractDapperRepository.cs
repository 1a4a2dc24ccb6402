namespace CustomerShop.Domain.Repositories
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using DapperExtensions;
    using Queries;

    /// <summary>
    /// Opens one connection on construction and keeps it until Dispose, so every call of one
    /// repository shares it.
    /// </summary>
    public abstract class AbstractDapperRepository<T, TKey> : IDisposable where T : class
    {
        protected AbstractDapperRepository(string connectionStringName)
        {
            Connection = new SqlConnection(ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString);
            Connection.Open();
        }

        protected IDbConnection Connection { get; }

        /// <summary>
        /// Schema and table of T's class map.
        /// </summary>
        protected virtual string TableName
        {
            get
            {
                var map = DapperExtensions.GetMap<T>();
                return string.IsNullOrEmpty(map.SchemaName) ? map.TableName : map.SchemaName + "." + map.TableName;
            }
        }

        /// <summary>
        /// Returns null when no row has this key.
        /// </summary>
        public virtual T this[TKey id]
        {
            get { return Connection.Get<T>(id); }
        }

        public TResult Query<TResult>(IQuery<TResult> query)
        {
            return query.Execute(Connection);
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
