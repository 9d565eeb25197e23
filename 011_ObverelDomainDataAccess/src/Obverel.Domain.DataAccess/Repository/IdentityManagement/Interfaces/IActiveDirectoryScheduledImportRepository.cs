/*
 * Access to scheduled Active Directory imports: paged search, reading all or one by int id, and
 * deletion by id on behalf of an initiating user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface IActiveDirectoryScheduledImportRepository
    {
        Task<Paged<ViewActiveDirectoryScheduledImport>> Search(ActiveDirectoryScheduledImportFilter filter);

        Task<IEnumerable<ViewActiveDirectoryScheduledImport>> GetAll();

        Task<ViewActiveDirectoryScheduledImport> GetByID(int id);

        Task Delete(int id, string initiatingUserId);
    }
}
