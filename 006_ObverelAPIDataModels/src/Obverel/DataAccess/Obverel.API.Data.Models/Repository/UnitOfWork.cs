/*
 * Wraps one data context and keeps the EF transaction it begins in one field. BeginTransaction
 * sets that field. Commit and Rollback end the transaction and clear the field, and Dispose clears
 * it if it is still open. The data context itself is not disposed here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Threading.Tasks;

using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Repository {
    /// <summary>
    /// Unit of work over one <see cref="IDataContextAsync"/>: begins, commits and rolls back the database transaction the repositories share.
    /// </summary>
    public class UnitOfWork : IUnitOfWorkAsync {
        private DbContextTransaction _transaction;
        private bool _isDisposed;

        public UnitOfWork(IDataContextAsync dataContext) {
            DataContext = dataContext;
        }

        public IDataContextAsync DataContext { get; }

        /// <summary>
        /// Null when no transaction is open, because _transaction is null then.
        /// </summary>
        public DbTransaction Transaction => _transaction?.UnderlyingTransaction;

        public int SaveChanges() => DataContext.SaveChanges();

        public Task<int> SaveChangesAsync() => DataContext.SaveChangesAsync();

        public void BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.Unspecified) {
            _transaction = DataContext.Database.BeginTransaction(isolationLevel);
        }

        public bool Commit() {
            // Commit must follow BeginTransaction; with no open transaction, _transaction is null
            // and this line throws NullReferenceException. The method returns true whenever it
            // does not throw.
            _transaction.Commit();
            EndTransaction();
            return true;
        }

        public void Rollback() {
            // Unlike Commit, this tolerates having no open transaction. It still calls
            // SyncObjectsStatePostCommit on the context after clearing the field.
            _transaction?.Rollback();
            EndTransaction();
            DataContext.SyncObjectsStatePostCommit();
        }

        private void EndTransaction() {
            // Disposing and then nulling lets Commit, Rollback and Dispose share this cleanup, and
            // a second call finds nothing left to dispose.
            _transaction?.Dispose();
            _transaction = null;
        }

        public void Dispose() {
            // The flag turns a second Dispose into a no-op.
            if (_isDisposed) {
                return;
            }

            EndTransaction();
            _isDisposed = true;
        }
    }
}
