/*
 * Reads of AD mappings: a generic template query by type string and id, whose result type must
 * derive from ActiveDirectoryMapping, and the user-property mappings for one AD parameters id.
 */
using Obverel.Domain.Models.IdentityManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface IActiveDirectoryMappingEntityRepository
    {
        Task<IEnumerable<TActiveDirectoryMapping>> GetAdTemplatesAsync<TActiveDirectoryMapping>(string type, int id) where TActiveDirectoryMapping : ActiveDirectoryMapping;
        Task<IEnumerable<UserPropertiesActiveDirectoryMapping>> GetAdUserPropertiesForAdParameterIdAsync(int adParametersId);
    }
}
