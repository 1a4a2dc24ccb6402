/*
 * Wraps one database transaction. It begins in the constructor, and callers run their commands on
 * Transaction. Complete marks success, and Dispose then commits; without Complete it rolls back.
 * In both cases the transaction is disposed.
 */
using CustomerShop.Domain.Repositories.Queries;

namespace CustomerShop.Domain.Infrastructure.Database
{
    using System;
    using System.Data;

    public class UnitOfWork : IUnitOfWork
    {
        private readonly Lazy<IDbTransaction> _transaction;
        private bool _complete;

        public UnitOfWork(IDbConnection connection, IsolationLevel isolationLevel)
        {
            _transaction = new Lazy<IDbTransaction>(() => connection.BeginTransaction(isolationLevel));

            // Reading the value starts the transaction at once, so the connection must already be
            // open.
            _ = _transaction.Value;
        }

        /// <summary>
        /// Only marks success; nothing is committed until Dispose. Leaving this out rolls back all
        /// the work.
        /// </summary>
        public void Complete()
        {
            _complete = true;
        }

        public IDbTransaction Transaction
        {
            get { return _transaction.Value; }
        }

        public void Dispose()
        {
            if (!_transaction.IsValueCreated)
                return;

            var transaction = _transaction.Value;
            if (transaction == null)
                return;

            // The finally block disposes the transaction even when Commit or Rollback throws.
            try
            {
                if (_complete)
                    transaction.Commit();
                else
                    transaction.Rollback();
            }
            finally
            {
                transaction.Dispose();
            }
        }
    }
}
