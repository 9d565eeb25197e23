/*
 * Declares asynchronous bulk imports of users, groups, primary organization memberships and
 * permissions, plus a uniqueness check on user ids. Each import requires a non-nullable initiating
 * user id.
 */
using Obverel.Domain.Models.Group.Import;
using Obverel.Domain.Models.User.Import;

namespace Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;

public interface IUserImportRepository
{
    Task ImportUsers(IEnumerable<UserForImport> usersToImport, string initiatingUserId);

    Task ImportGroups(IEnumerable<GroupForImport> groupsToImport, string initiatingUserId);

    Task ImportMemberships(IEnumerable<PrimaryOrganizationMembership> membershipsToImport, string initiatingUserId);

    Task ImportPermissions(IEnumerable<UserPermissions> permissionsToImport, string initiatingUserId);

    Task<bool> IsUserIdUnique(string userId);
}
