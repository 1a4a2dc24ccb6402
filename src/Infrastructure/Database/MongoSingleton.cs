/*
 * Holds one process-wide LegacyMongoDb built from the mongoDbName app setting and the
 * connection-mongo connection string.
 */
using System.Configuration;
using System.Web.Configuration;
using Lds.MongoWrap;

namespace CustomerShop.Domain.Infrastructure.Database
{
    public class MongoSingleton
    {
        private static MongoSingleton _instance;

        // Mongo DB
        private string _mongoDbName = WebConfigurationManager.AppSettings["mongoDbName"];
        /// <summary>
        /// If this connection string entry is absent, the initializer throws, and Instance fails
        /// every time it is read.
        /// </summary>
        private string _mongoConnectionString = ConfigurationManager.ConnectionStrings["connection-mongo"].ToString();

        private MongoSingleton()
        {
            Db = new LegacyMongoDb(_mongoConnectionString, _mongoDbName);
        }

        public static MongoSingleton Instance
        {
            get
            {
                // When threads race, each can construct an instance, but CompareExchange publishes
                // only the first one.
                if (_instance == null)
                    System.Threading.Interlocked.CompareExchange(ref _instance, new MongoSingleton(), null);
                return _instance;
            }
        }

        public LegacyMongoDb Db { get; private set; }
    }
}
