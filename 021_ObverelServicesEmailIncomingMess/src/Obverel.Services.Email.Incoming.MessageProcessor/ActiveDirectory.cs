/*
 * Resolves an email address to a stored user. It asks the user-specification generator for the
 * first directory match, imports that set, and then reads the first entry's user back from the
 * user repository. A separate check reports whether any LDAP settings are stored at all.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Models.IdentityManagement.Ldap;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

/// <summary>
/// Imports the user of an email address from the site's Active Directory servers (first match over the configured domains).
/// </summary>
public class ActiveDirectory : IActiveDirectory
{
    /// <summary>
    /// Message for every failed lookup: either the generator finds nothing or the imported user
    /// can't be read back.
    /// </summary>
    private const string _userNotFoundMessage = "{userType} user with email address '{emailAddress}' was not found in Active Directory.";

    private readonly IUserSpecificationSetGeneratorDispatcher _generatorDispatcher;
    private readonly IUserSpecificationSetImportDispatcher _importDispatcher;
    private readonly ILdapSettingsRepository _ldapSettingsRepository;
    private readonly IUserRepository _userRepository;

    public ActiveDirectory(IUserSpecificationSetGeneratorDispatcher generatorDispatcher, IUserSpecificationSetImportDispatcher importDispatcher,
        ILdapSettingsRepository ldapSettingsRepository, IUserRepository userRepository)
    {
        _generatorDispatcher = generatorDispatcher;
        _importDispatcher = importDispatcher;
        _ldapSettingsRepository = ldapSettingsRepository;
        _userRepository = userRepository;
    }

    public async Task<ActiveDirectoryResult> GetUserForEmail(string emailAddress)
    {
        var userSpecificationSet = await _generatorDispatcher.GenerateUserSpecificationSetForFirstMatchOnEmailAddressForIEMAsync(emailAddress);
        // A null set and an empty set both mean that no directory entry matched.
        if (userSpecificationSet == null || userSpecificationSet.Count == 0)
            return new ActiveDirectoryResult(_userNotFoundMessage);

        // The whole set is imported before the lookup, so the lookup reads the user as the import
        // left it. Only element 0's user id is read back.
        await _importDispatcher.ImportUserSpecificationSetAsync(userSpecificationSet);
        var user = await _userRepository.GetByUserId(userSpecificationSet[0].UserId);

        return user == null ? new ActiveDirectoryResult(_userNotFoundMessage) : new ActiveDirectoryResult(string.Empty, user, true);
    }

    /// <summary>
    /// Returns true only when the search for all settings rows returns at least one item. A null
    /// result or null Items gives false through the null-coalescing fallback.
    /// </summary>
    public async Task<bool> AreAnyServersAvailable() =>
        (await _ldapSettingsRepository.Search(new LdapSettingsFilter { ReturnAll = true }))?.Items?.Any() ?? false;
}
