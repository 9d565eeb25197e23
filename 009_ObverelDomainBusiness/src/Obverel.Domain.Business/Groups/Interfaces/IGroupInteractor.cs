/*
 * Declares a paged, filtered group listing and a lookup of one group by string id. It also
 * declares a name search that skips the given group ids and reports an unfiltered total.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IGroupInteractor
{
    Task<PagedServiceLayerResponse<Models.Group.Group>> GetAllGroups(IUserIds user, GroupFilter filter);
    Task<ServiceLayerResponse<Models.Group.Group>> GetGroup(string userId);
    Task<FilteredGroupIdsAndNamesWithUnfilteredTotal> GetFilteredGroupsIdAndNameWithExclusions(string partialGroupName, IEnumerable<string> groupIdsToExclude);
}
