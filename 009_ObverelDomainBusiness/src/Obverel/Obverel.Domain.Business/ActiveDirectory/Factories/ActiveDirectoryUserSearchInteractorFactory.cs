/*
 * Builds an ActiveDirectoryUserSearchInteractor for a given LDAP server id. It pairs the server
 * obtained from the injected ILdapServerFactory with the user type that the license object assigns
 * to newly imported users.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.ActiveDirectory.Factories;

public class ActiveDirectoryUserSearchInteractorFactory : IActiveDirectoryUserSearchInteractorFactory
{
    private readonly IApplicationLicense _applicationLicense;

    private readonly ILdapServerFactory _ldapServerFactory;

    public ActiveDirectoryUserSearchInteractorFactory(IApplicationLicense applicationLicense,
                                                      ILdapServerFactory ldapServerFactory)
    {
        _applicationLicense = applicationLicense;
        _ldapServerFactory = ldapServerFactory;
    }

    /// <summary>
    /// The value comes from the injected license object's UserTypeForNewImportedUsers property.
    /// </summary>
    private UserType GetDefaultUserTypeFromDatabase()
    {
        return _applicationLicense.UserTypeForNewImportedUsers;
    }

    /// <summary>
    /// The user type is read before the server is resolved, and any exception thrown while
    /// resolving the server reaches the caller unchanged.
    /// </summary>
    public async Task<ActiveDirectoryUserSearchInteractor> FromServerIdAsync(int serverId)
    {
        var applicationUserType = GetDefaultUserTypeFromDatabase();

        return new ActiveDirectoryUserSearchInteractor(
            await _ldapServerFactory.FromServerIdAsync(serverId),
            applicationUserType);
    }
}
