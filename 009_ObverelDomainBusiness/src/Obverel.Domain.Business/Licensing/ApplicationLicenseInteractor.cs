using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Answers permission questions for a user from the application licence's calculated user permissions.
/// </summary>
public class ApplicationLicenseInteractor : IApplicationLicenseInteractor
{
    private readonly IApplicationLicense _applicationLicense;

    public ApplicationLicenseInteractor(IApplicationLicense applicationLicense)
    {
        _applicationLicense = applicationLicense;
    }

    public ApplicationUserPermissions GetApplicationUserPermissionsForUserID(string userID) =>
        _applicationLicense.GetApplicationUserPermissionsForUserID(userID);

    public bool DoesUserHavePermission(string userID, LicensingPermissions.UserPermissions userPermission) =>
        GetApplicationUserPermissionsForUserID(userID).CalculatedUserPermissions
            .TryGetValue(userPermission.ToString(), out var isGranted) && isGranted;

    public bool IsUserSysAdmin(string userId) =>
        GetApplicationUserPermissionsForUserID(userId).IsSystemAdministrator;
}
