/*
 * Disposable unit exposing a database transaction and a Complete call.
 */
using System;
using System.Data;

namespace CustomerShop.Domain.Infrastructure.Database
{
    public interface IUnitOfWork : IDisposable
    {
        void Complete();
        IDbTransaction Transaction { get; }
    }
}
