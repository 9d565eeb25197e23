using System.Threading.Tasks;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// <see cref="IUnitOfWork"/> with asynchronous saving.
    /// </summary>
    public interface IUnitOfWorkAsync : IUnitOfWork {
        Task<int> SaveChangesAsync();
    }
}
