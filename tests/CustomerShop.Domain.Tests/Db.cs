using System.Configuration;
using System.Reflection;
using System.Data.SqlClient;
using Dapper;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CustomerShop.Domain.Tests
{
    /// <summary>The SQL Server replacement, started in-process on 127.0.0.1:14333 with the schema.</summary>
    public static class Db
    {
        private static readonly object Gate = new object();
        private static SqlServer.Server _server;

        public static void Start()
        {
            lock (Gate)
            {
                if (_server != null) return;
                // Mono's HttpRuntime (the web cache the library uses) swaps ConfigurationManager's
                // source for the web one on first use, which outside ASP.NET loses App.config.
                var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                var appConfig = configSystem.GetValue(null);
                System.Web.HttpRuntime.Cache.Remove("");
                configSystem.SetValue(null, appConfig);
                _server = new SqlServer.Server(new SqlServer.Database(SqlServer.Database.SchemaFiles()), 14333);
                _server.Start();
            }
        }

        public static int Execute(string sql, object param = null, string connection = "connection-webcache")
        {
            using (var sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings[connection].ConnectionString))
                return sqlConnection.Execute(sql, param);
        }
    }
}
