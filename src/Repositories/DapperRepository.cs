namespace CustomerShop.Domain.Repositories
{
    using DapperExtensions;
    using Queries;

    /// <summary>
    /// Queries, inserts and loads by key on the web cache database; entities are mapped through
    /// their DapperExtensions class maps.
    /// </summary>
    public class DapperRepository : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get { return "connection-webcache"; }
        }

        public void Query(IQuery query)
        {
            using (var connection = this.OpenConnection())
            {
                query.Execute(connection);
            }
        }

        public void Add<T>(T entity) where T : class
        {
            using (var connection = this.OpenConnection())
            {
                connection.Insert(entity);
            }
        }

        /// <summary>
        /// Returns null when no row has this key.
        /// </summary>
        public T Get<T, TKey>(TKey id) where T : class
        {
            using (var connection = this.OpenConnection())
            {
                return connection.Get<T>(id);
            }
        }
    }
}
