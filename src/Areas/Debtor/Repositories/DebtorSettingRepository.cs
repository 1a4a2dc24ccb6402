/*
 * Reads a customer's DebtorSetting row from the cs.DebtorSettings table on the
 * "connection-webcache" database. The base class supplies the connection and the table name.
 */
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Repositories;
using Dapper;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class DebtorSettingRepository : AbstractDapperRepository<DebtorSetting, int>
    {
        public DebtorSettingRepository() : base ("connection-webcache")
        {
        }

        protected override string TableName => "cs.DebtorSettings";

        /// <summary>
        /// Returns null when the customer has no row, because FirstOrDefault is used. DebtorService
        /// replaces that null with DebtorSetting.Default.
        /// </summary>
        public override DebtorSetting this[int customerId]
        {
            get
            {
                const string query = "select * from cs.DebtorSettings where [Customer Id] = @customerId";
                return Connection.Query<DebtorSetting>(query, new {customerId}).FirstOrDefault();
            }
            
        }
    }
}
