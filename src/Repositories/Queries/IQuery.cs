/*
 * Queries run on a given database connection, one returning a result and one not.
 */
using System.Data;

namespace CustomerShop.Domain.Repositories.Queries
{
    public interface IQuery<T>
    {
        T Execute(IDbConnection connection);
    }

    public interface IQuery
    {
        void Execute(IDbConnection connection);
    }
}
