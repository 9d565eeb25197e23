/*
 * Group data access where a group is addressed either by a string id or an int number. It has sync
 * and async lookups and existence checks for each key, create returning an int, update, filtered
 * reads with or without paging, and a partial-name search that excludes given ids.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IGroupRepository: IExistingEntityRepository<int>, IExistingEntityRepository<string>
    {
        Task<Group> GetByIdAsync(string groupId);
        Task<Group> GetByIdAsync(int groupNbr);
        Group GetById(string groupId);

        Task<int> Create(AddGroup groupToCreate, string actingUserId);

        Task Update(UpdateGroup groupToUpdate, string initiatingUserId);

        Group GetById(int groupNbr);

        Task<Paged<Group>> GetPaged(GroupFilter filter);

        Task<IEnumerable<Group>> Get(GroupFilter filter);

        Task<FilteredGroupIdsAndNamesWithUnfilteredTotal> GetFilteredGroupsIdAndNameWithExclusions(string partialGroupName, IEnumerable<string> groupIdsToExclude);
    }
}
