using System;
using System.Data.Entity;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// The Entity Framework data context as seen by the repositories and the unit of work.
    /// </summary>
    public interface IDataContext : IDisposable {
        System.Data.Entity.Database Database { get; }

        DbContext DbContext { get; }

        DbSet<T> Set<T>() where T : class;

        int SaveChanges();

        void SyncObjectState(object entity);

        void SyncObjectsStatePostCommit();
    }
}
