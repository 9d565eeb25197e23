using System;
using System.Data;
using System.Data.Common;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// A unit of work over one data context: an optional database transaction that is committed or rolled back as a whole.
    /// </summary>
    public interface IUnitOfWork : IDisposable {
        IDataContextAsync DataContext { get; }

        DbTransaction Transaction { get; }

        int SaveChanges();

        void BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.Unspecified);

        bool Commit();

        void Rollback();
    }
}
