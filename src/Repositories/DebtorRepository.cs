/*
 * Translates between debtor numbers and customer ids using rows of cs.DebtorTranslationTable,
 * through Dapper queries. Each lookup and each save opens its own connection and disposes it
 * before returning, so calls share no connection state.
 */
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Dapper;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Repositories
{
    public class DebtorRepository : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get
            {
                return "connection-webcache";
            }
        }

        /// <summary>
        /// Returns null when no row has this debtor number; if several match, the first returned
        /// row wins, and its order is unspecified because the query has no ORDER BY.
        /// </summary>
        public Debtor this[string debtorNo]
        {
            get
            {
                // The space in [Customer Id] needs the alias CustomerId so Dapper can map it onto
                // Debtor.
                var query = @"select Id as Id, debtorNo, [Customer Id] as CustomerId 
                            from cs.DebtorTranslationTable 
                            where [DebtorNo] = @DebtorNo";

                using (var conn = OpenConnection())
                {
                    return conn.Query<Debtor>(query, new {DebtorNo = debtorNo}).FirstOrDefault();
                }
            }   
        }

        public Debtor this[int customerId]
        {
            get
            {
                var query = @"select Id as Id, debtorNo, [Customer Id] as CustomerId 
                            from cs.DebtorTranslationTable 
                            where [Customer Id] = @CustomerId";

                using (var conn = OpenConnection())
                {
                    return conn.Query<Debtor>(query, new { CustomerId = customerId }).FirstOrDefault();
                }
            }
        }

        public void Save(Debtor debtor)
        {
            using (var conn = OpenConnection())
            {
                // Always inserts, with the caller supplying Id, so saving an existing debtor adds
                // another row.
                conn.Execute("insert into cs.DebtorTranslationTable ([Id], [DebtorNo], [Customer Id]) values (@Id, @DebtorNo, @CustomerId)", new { Id = debtor.Id, DebtorNo = debtor.DebtorNo, CustomerId = debtor.CustomerId });
            }
        }
    }
}
