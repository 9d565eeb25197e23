using Microsoft.Extensions.DependencyInjection;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Answers permission questions for a user from the application licence's calculated user permissions.
/// </summary>
public class ApplicationLicenseInteractor : IApplicationLicenseInteractor
{
    private readonly Lazy<IApplicationLicense> _applicationLicense;

    /// <summary>
    /// The licence reads the database when it is made: it is taken from <paramref name="services"/> at the first
    /// question, so a request that asks none (one without credentials) is refused without reaching the database.
    /// </summary>
    public ApplicationLicenseInteractor(IServiceProvider services)
    {
        _applicationLicense = new Lazy<IApplicationLicense>(services.GetRequiredService<IApplicationLicense>);
    }

    public ApplicationUserPermissions GetApplicationUserPermissionsForUserID(string userID) =>
        _applicationLicense.Value.GetApplicationUserPermissionsForUserID(userID);

    public bool DoesUserHavePermission(string userID, LicensingPermissions.UserPermissions userPermission) =>
        GetApplicationUserPermissionsForUserID(userID).CalculatedUserPermissions
            .TryGetValue(userPermission.ToString(), out var isGranted) && isGranted;

    public bool IsUserSysAdmin(string userId) =>
        GetApplicationUserPermissionsForUserID(userId).IsSystemAdministrator;
}
