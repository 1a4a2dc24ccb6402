/*
 * Reads every card type, with a cache key and a two-day maximum age for a caller that caches query
 * results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Payment.Model;
using CustomerShop.Domain.Repositories.Queries;
using Dapper;

namespace CustomerShop.Domain.Areas.Payment.Queries
{
    public class CardTypesQuery : IQuery<IEnumerable<CardType>>, ICachable<IEnumerable<CardType>>
    {
        public IEnumerable<CardType> Execute(IDbConnection connection)
        {
            const string query = @"
                select *
                from cs.CardTypes
            ";

            return connection.Query<CardType>(query);
        }

        public string CacheKey
        {
            // Key under which the result list is cached.
            get { return "cs.CardTypes"; }
        }

        public TimeSpan MaxAge
        {
            get { return TimeSpan.FromDays(2); }
        }
    }
}
