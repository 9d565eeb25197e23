/*
 * Lists the names of the permissions granted to a user. The target user is resolved from the
 * requested numeric id through the repository, or is the caller when no id is given. An empty list
 * is returned when the target cannot be resolved, or when it is another user the caller may not
 * manage. Otherwise the names of the permissions whose calculated value is true are returned.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// Lists the permissions granted to a user: to the initiating user, or to a requested user the initiating user may manage.
/// </summary>
public class UserAuthorizationInteractor : IUserAuthorizationInteractor
{
    private readonly IApplicationLicense _applicationLicense;
    private readonly IUserRepository _userRepository;

    public UserAuthorizationInteractor(IApplicationLicense applicationLicense, IUserRepository userRepository)
    {
        _applicationLicense = applicationLicense;
        _userRepository = userRepository;
    }

    public IEnumerable<string> GetPermissionsForUsers(string userId, int? requestedUserId)
    {
        var targetUserId = requestedUserId.HasValue
            ? _userRepository.GetUserId(requestedUserId.Value).GetAwaiter().GetResult()
            : userId;

        // The same-user comparison ignores case, so asking for yourself never reaches
        // CanUserManageOtherUser.
        if (string.IsNullOrEmpty(targetUserId) ||
            (!string.Equals(targetUserId, userId, StringComparison.OrdinalIgnoreCase) && !_applicationLicense.CanUserManageOtherUser(userId, targetUserId)))
        {
            return Enumerable.Empty<string>();
        }

        // Only entries whose value is true are kept; each key is a permission name.
        return _applicationLicense.GetApplicationUserPermissionsForUserID(targetUserId).CalculatedUserPermissions
            .Where(permission => permission.Value)
            .Select(permission => permission.Key)
            .ToList();
    }
}
