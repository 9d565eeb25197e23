/*
 * One filtered, paged search over Active Directory user mappings, returning
 * ViewActiveDirectoryUserMapping records.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface IActiveDirectoryUserMappingRepository
    {
        Task<Paged<ViewActiveDirectoryUserMapping>> Search(ActiveDirectoryUserMappingFilter filter);
    }
}
