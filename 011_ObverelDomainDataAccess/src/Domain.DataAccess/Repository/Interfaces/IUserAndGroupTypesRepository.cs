/*
 * Checks whether a group exists, and checks and removes a user's agent-only group memberships.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IUserAndGroupTypesRepository
    {
        Task<bool> DoesGroupExist(string groupId);
        Task<bool> DoesUserExistInAgentOnlyGroup(string userId);
        Task RemoveUserFromAllAgentsOnlyGroups(string userId);
    }
}
