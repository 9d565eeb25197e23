/*
 * Declares a lookup of permission names for a user, optionally concerning another user identified
 * by a nullable numeric id.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IUserAuthorizationInteractor {
    IEnumerable<string> GetPermissionsForUsers(string userId, int? requestedUserId);
}
