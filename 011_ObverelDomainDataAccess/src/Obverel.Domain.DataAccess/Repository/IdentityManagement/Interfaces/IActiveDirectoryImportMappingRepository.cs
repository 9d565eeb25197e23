/*
 * Active Directory import mapping access. A synchronous read returns all mappings for one AD
 * parameter id as a two-level dictionary keyed by strings. It also offers a paged search, and
 * insert, update and delete calls that take the initiating user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface IActiveDirectoryImportMappingRepository
    {
        Dictionary<string, Dictionary<string, ViewActiveDirectoryImportMapping>> GetAllObveRelToADMappings(int adParameterID);

        Task<Paged<ViewActiveDirectoryImportMapping>> Search(ActiveDirectoryImportMappingFilter filter);

        Task Insert(ActiveDirectoryImportMapping mapping, string initiatingUserId);

        Task Update(ActiveDirectoryImportMapping mapping, string initiatingUserId);

        Task Delete(int id, string initiatingUserId);
    }
}
