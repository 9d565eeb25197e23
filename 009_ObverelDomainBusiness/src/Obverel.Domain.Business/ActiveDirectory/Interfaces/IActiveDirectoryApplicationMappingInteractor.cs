/*
 * Builds, asynchronously, the mapping container for one directory connection given its integer
 * connection ID.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryApplicationMappingInteractor
    {
        Task<IActiveDirectoryMappingContainer>
            GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(int activeDirectoryConnectionId);
    }


}
