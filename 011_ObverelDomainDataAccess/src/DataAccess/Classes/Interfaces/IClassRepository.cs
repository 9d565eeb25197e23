/*
 * Declares issue class maintenance: listing active classes, paged search, create returning an int
 * id, update and delete with the initiating user, bulk existence and name-uniqueness checks, and
 * activation toggling.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.Classes.Interfaces;

public interface IClassRepository : IActivatable
{
    Task<IEnumerable<ViewClass>> GetActiveClasses();
    Task<Paged<ViewClass>> Search(ClassRootFilter filter);
    Task<int> Create(CreateClass issueClass, string initiatingUserId);
    Task Update(UpdateClass issueClass, string initiatingUserId);
    Task Delete(int id, string initiatingUserId);
    Task<bool> DoAllExist(List<int> ids);
    Task<bool> IsUnique(string name);
    Task<bool> IsUnique(int id, string name);
}
