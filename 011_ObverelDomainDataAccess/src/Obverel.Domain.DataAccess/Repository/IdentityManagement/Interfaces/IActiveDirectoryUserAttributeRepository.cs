/*
 * Two reads of Active Directory user attributes: a filtered paged search and an unfiltered read of
 * them all.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface IActiveDirectoryUserAttributeRepository
    {
        Task<Paged<ViewActiveDirectoryUserAttribute>> Search(ActiveDirectoryUserAttributeFilter filter);

        Task<IEnumerable<ViewActiveDirectoryUserAttribute>> GetAll();
    }
}
