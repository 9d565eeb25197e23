using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// Read-only: the only member returns the current ProductVersion.
    /// </summary>
    public interface IVersionRepository
    {
        /// <summary>
        /// Retrieves the 0th item in the productversion table
        /// </summary>
        /// <returns>An awaitable task with a return of ProductVersion</returns>
        Task<ProductVersion> GetCurrentProductVersion();
    }
}
