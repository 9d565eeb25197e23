/*
 * Declares cause maintenance: paged search, create returning the new int id, update and delete
 * stamped with the initiating user, and checks for existence and name uniqueness.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Causes;

namespace Obverel.Domain.DataAccess.Repository.Causes.Interfaces;

public interface ICauseRepository
{
    Task<Paged<ViewCause>> Search(CauseFilter filter);
    Task<int> Create(CreateCause cause, string initiatingUserId);
    Task Update(UpdateCause cause, string initiatingUserId);
    Task Delete(int id, string initiatingUserId);
    Task<bool> DoAllExist(List<int> ids);
    Task<bool> IsUnique(string name);
    Task<bool> IsUnique(int id, string name);
}
