/*
 * Declares license-aware permission lookups for a user by ID: the full permission set, a check for
 * one permission, and a sysadmin test.
 */
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IApplicationLicenseInteractor
{
    ApplicationUserPermissions GetApplicationUserPermissionsForUserID(string userID);
    bool DoesUserHavePermission(string userID, LicensingPermissions.UserPermissions userPermission);

    bool IsUserSysAdmin(string userId);
}
