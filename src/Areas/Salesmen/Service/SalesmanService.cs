/*
 * Runs each salesman query through a new NavDapperRepository per call, so no state is kept between
 * calls.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Salesmen.Repositories;
using CustomerShop.Domain.Repositories;
using ExtendedTransactions.Business;

namespace CustomerShop.Domain.Areas.Salesmen.Service
{
    public class SalesmanService
    {
        /// <summary>
        /// userId is passed on as the debtor number that the query filters on. The result is null
        /// when no active salesman matches.
        /// </summary>
        public Salesman GetById(string  userId)
        {
            var findSalesman = new SalesmanActiveByIdQuery(userId);
            var repo = new NavDapperRepository();
            return repo.Query(findSalesman);
        }

        public List<Salesman> GetSalesmanList()
        {
            var query = new SalesmanListQuery();
            var repo = new NavDapperRepository();
            return repo.Query(query);
        }
    }
}
