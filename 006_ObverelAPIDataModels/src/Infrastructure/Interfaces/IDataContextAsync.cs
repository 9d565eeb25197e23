/*
 * Adds task-returning saves to the data context; one overload takes a cancellation token and the
 * other takes none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// <see cref="IDataContext"/> with asynchronous saving.
    /// </summary>
    public interface IDataContextAsync : IDataContext {
        Task<int> SaveChangesAsync();

        Task<int> SaveChangesAsync(CancellationToken cancellationToken);
    }
}
