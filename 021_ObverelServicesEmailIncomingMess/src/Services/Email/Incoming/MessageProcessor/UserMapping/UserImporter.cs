/*
 * Finds or creates a user record for an incoming email address that matched no existing user,
 * choosing the source from the mapping type. The four sources are a named submit-as user, a user
 * built from default organization and location values, a user built from a template, and a user
 * imported from Active Directory. Each creating path first checks the licensed user count when the
 * productivity model is on. It then derives a unique user id from the address's local part, works
 * out first, last and display names, inserts through the user repository and reads the stored
 * record back. HandleUserNotFound logs entry and incoming values, and every branch returns through
 * LogAndReturn, which logs the outgoing value and exit.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Microsoft.Extensions.Logging;
using static Obverel.Services.Email.Incoming.MessageProcessor.UserMapping.UserMapper;

namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;

/// <summary>
/// The only state is the injected collaborators, assigned once in the constructor, so no data is
/// carried between calls.
/// </summary>
public class UserImporter : IUserImporter
{
    private readonly IUserRepository _userRepository;
    private readonly ILogger<UserImporter> _logger;
    private readonly IParametersRepository _parametersRepository;
    private readonly IActiveDirectory _activeDirectory;
    private readonly ILicensingRepository _licensingRepository;
    private readonly IUserCreationNotification _userCreationNotification;
    private readonly IOrganizationMapper _organizationMapper;
    /// <summary>
    /// Used for the user-id regex; Compiled builds the pattern into IL, although a new Regex
    /// instance is still constructed on each call.
    /// </summary>
    const RegexOptions _userIdCharacterReplacementOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant;


    /// <summary>
    /// Every dependency except the logger is null-checked and throws ArgumentNullException naming
    /// the parameter; the logger is stored as given.
    /// </summary>
    public UserImporter(IUserRepository userRepository,
                        ILogger<UserImporter> logger,
                        IParametersRepository parametersRepository,
                        IActiveDirectory activeDirectory,
                        ILicensingRepository licensingRepository,
                        IUserCreationNotification userCreationNotification,
                        IOrganizationMapper organizationMapper)
    {

        _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
        _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
        _activeDirectory = activeDirectory ?? throw new ArgumentNullException(nameof(activeDirectory));
        _licensingRepository = licensingRepository ?? throw new ArgumentNullException(nameof(licensingRepository));
        _userCreationNotification = userCreationNotification ?? throw new ArgumentNullException(nameof(userCreationNotification));
        _organizationMapper = organizationMapper ?? throw new ArgumentNullException(nameof(organizationMapper));
        _logger = logger;
    }

    /// <summary>
    /// Each branch awaits one private helper, wraps its possibly null user in a MappedUser and
    /// returns through LogAndReturn. Any mapping type other than SubmitAs, Defaults or Template
    /// falls to the Active Directory path. A LicensingException or ActiveDirectoryResultException
    /// from a helper propagates out, so LogAndReturn is not reached.
    /// </summary>
    public async Task<MappedUser> HandleUserNotFound(string emailAddress, 
                                                           string emailName,
                                                           UserMappingType mappingType,
                                                           bool shouldSendUserCredentials,
                                                           string submitAsUserId,
                                                           string templateId,
                                                           int? organizationId,
                                                           string locationId,
                                                           bool determineOrganization,
                                                           string userTypeForLogging)

    {
        // A fixed path string passed to LogEntry as the source location label for the entry
        // record.
        const string sourceFilePath = "c:\\g\\obverel\\obverel\\Services\\Email\\Incoming\\Obverel.Services.Email.Incoming.MessageProcessor\\UserMapping\\UserImporter.cs";

        _logger.LogEntry(nameof(HandleUserNotFound), sourceFilePath);
        _logger.LogIncomingValues((emailAddress,
                                   emailName,
                                   mappingType,
                                   shouldSendUserCredentials,
                                   submitAsUserId,
                                   templateId,
                                   organizationId,
                                   locationId, 
                                   determineOrganization,
                                   userTypeForLogging));

        switch (mappingType)
        {
            case UserMappingType.SubmitAs:
                {
                    var user = await GetUserFromSpecifiedSubmitAsUser(submitAsUserId);
                    // Only this branch passes false as the second MappedUser argument; the other
                    // three pass true. The user is null when no user exists with the submit-as id.
                    var mappedUser = new MappedUser(user, false);
                    return LogAndReturn(mappedUser);
                }

            case UserMappingType.Defaults:
                {
                    // A null organizationId becomes 0, and the helper creates nothing unless the
                    // id is positive, so this branch then returns a MappedUser wrapping null.
                    var user = await CreateUserFromDefaultValuesIfConfigured(ccEmailAddress: emailAddress,
                                                                                emailName: emailName,
                                                                                defaultOrganizationId: organizationId ?? 0,
                                                                                defaultLocationId: locationId, 
                                                                                determineOrganization,
                                                                                userTypeForLogging);
                    var mappedUser = new MappedUser(user, true);
                    return LogAndReturn(mappedUser);
                }

            case UserMappingType.Template:
                {
                    // A null or empty templateId makes the helper return null without a license
                    // check or any insert.
                    var user = await CreateUserFromTemplateIfConfigured(emailAddress,
                                                                        emailName,
                                                                        shouldSendUserCredentials,
                                                                        templateId,
                                                                        determineOrganization,
                                                                        userTypeForLogging);
                    MappedUser mappedUser = new(user, true);
                    return LogAndReturn(mappedUser);
                }

            default:
                {
                    // The helper returns null when Active Directory is disabled or unreachable, or
                    // when no directory user is found for a sender type other than "Email Sender".
                    var user = await TryCreateUserFromActiveDirectory(emailAddress, userTypeForLogging);
                    var mappedUser = new MappedUser(user, true);
                    return LogAndReturn(mappedUser);
                }
        }
    }

    /// <summary>
    /// Returns the same instance unchanged, so every branch ends with the same outgoing-value and
    /// exit log entries.
    /// </summary>
    private MappedUser LogAndReturn(MappedUser user)
    {
        const string sourceFilePath = "c:\\g\\obverel\\obverel\\Services\\Email\\Incoming\\Obverel.Services.Email.Incoming.MessageProcessor\\UserMapping\\UserImporter.cs";

        _logger.LogOutgoingValues((user));

        _logger.LogExit(nameof(LogAndReturn), sourceFilePath);

        return user;
    }

    /// <summary>
    /// Creation happens only for defaultOrganizationId above zero; 0 or a negative id returns null
    /// without touching licensing. The license check runs before any insert, so a
    /// LicensingException leaves no partial user behind.
    /// </summary>
    private async Task<IemUser?> CreateUserFromDefaultValuesIfConfigured(string ccEmailAddress,
                                                                        string emailName,
                                                                        int defaultOrganizationId,
                                                                        string? defaultLocationId, 
                                                                        bool determineOrganization,
                                                                        string userTypeForLogging)
    {
        IemUser? newUser = null;

        if (defaultOrganizationId > 0)
        {
            await ThrowLicensingExceptionIfCreateUserWouldViolateLicense();

            newUser = await CreateUserFromDefaults(emailAddress: ccEmailAddress,
                                                    emailName: emailName, 
                                                    defaultOrganizationId: defaultOrganizationId, 
                                                    defaultLocationId: defaultLocationId, 
                                                    determineOrganization);
            // Uses newUser! on the record re-read by its id, which relies on the repository
            // returning the row it just created.
            _logger.Log(LogLevel.Information, "{userTypeForLogging} user created with id of '{userId}' and email address '{emailAddress}' from Default Values (pending successful processing of IEM Issue).", userTypeForLogging, newUser!.Id, newUser.EmailAddress);
        }

        return newUser;
    }

    /// <summary>
    /// The steps run in order: organization lookup, time zone settings, unique user id, name
    /// parsing, insert, then a read-back by the id the insert returned.
    /// </summary>
    private async Task<IemUser?> CreateUserFromDefaults(string emailAddress, 
                                                        string emailName, 
                                                        int defaultOrganizationId, 
                                                        string? defaultLocationId,  
                                                        bool determineOrganization)
    {
        // When determination is off, organizationId stays 0, and the insert then falls back to
        // defaultOrganizationId.
        var organizationId = determineOrganization ? await _organizationMapper.DetermineOrganization(emailAddress) : 0;

        var timeZoneSettings = await _parametersRepository.GetTimeZoneSettings();

        var userId = await GetAvailableUserId(GenerateAllowableUserIdFromEmailAddress(emailAddress));

        var (userFirstName, userLastName, displayName) = await ComputeNamesFromEmail(emailAddress, emailName);

        var createdUserId = await _userRepository.CreateUserFromDefaults(userId: userId,
                                                                             firstName: userFirstName,
                                                                             lastName: userLastName,
                                                                             displayName: displayName,
                                                                             email: emailAddress,
                                                                             timeZoneId: timeZoneSettings.TimeZoneId,
                                                                             timeZoneDlt: timeZoneSettings.TimeZoneDlt,
                                                                             defaultOrganization: organizationId == 0 ? defaultOrganizationId : organizationId,
                                                                             defaultLocationId: defaultLocationId,
                                                                             userTypeId: await DefaultUserTypeId());
        // Logs defaultOrganizationId even when a determined organization was used for the insert.
        _logger.LogDebug("User ({userId}) created from default Organization ({organizationId}) and Location ({locationId})",
                                      createdUserId,
                                      defaultOrganizationId,
                                      defaultLocationId);

        // Returns the stored record rather than building one from the inputs, so repository-side
        // defaults are included.
        return await _userRepository.GetByUserId(createdUserId);
    }

    /// <summary>
    /// Returns 1 when the license has the productivity model enabled, otherwise 2. The same flag
    /// also controls whether ThrowLicensingExceptionIfCreateUserWouldViolateLicense enforces the
    /// user count.
    /// </summary>
    private async Task<int> DefaultUserTypeId()
    {
        var licenseKeyDetails = await _licensingRepository.GetLicenseKeyDetails();
        return licenseKeyDetails.IsProductivityModelEnabled ? 1 : 2;
    }

    /// <summary>
    /// After the license check and insert, the notification is sent before the success is logged.
    /// shouldSendNewUsersEmail is passed through to the notification unchanged.
    /// </summary>
    private async Task<IemUser?> CreateUserFromTemplateIfConfigured(string emailAddress, 
                                                                        string emailName,
                                                                        bool shouldSendNewUsersEmail,
                                                                        string? templateId,
                                                                        bool determineOrganization,
                                                                        string userTypeForLogging)
    {
        if (string.IsNullOrEmpty(templateId))
            return null;

        await ThrowLicensingExceptionIfCreateUserWouldViolateLicense();
        var user = await CreateUserFromTemplate(emailAddress, emailName, templateId, determineOrganization);
        await _userCreationNotification.SendForNewUser(user, shouldSendNewUsersEmail, templateId);
        _logger.Log(LogLevel.Information,
                              "{userType} user created with id of '{userId}' and email address '{emailAddress}' from Template '{templateId}' (pending successful processing of IEM Issue).",
                              userTypeForLogging,
                              user!.Id,
                              user.EmailAddress,
                              templateId);

        return user;
    }

    /// <summary>
    /// The parser reports which of three outcomes applied, and every returned field is cut to at
    /// most 50 characters. ParsedName uses the parser's first and last names and its formatted
    /// display name. UseEmailName copies the whole email display name into all three fields, and
    /// any other outcome copies the email address into all three.
    /// </summary>
    private async Task<(string userFirstName, string userLastName, string displayName)> ComputeNamesFromEmail(string emailAddress, string emailName)
    {
        var nameParser = new Tests.MessageProcessor.UserMapping.NameParser(_parametersRepository);

        var (firstName, lastName, parseMethod) = nameParser.ParseName(emailName, emailAddress);

        switch (parseMethod)
        {
            case Tests.MessageProcessor.UserMapping.NameParser.ParseMethod.ParsedName:
                // firstName! and lastName! rely on the parser supplying both names whenever it
                // reports ParsedName.
                var userFirstName = firstName!.TruncateIfLengthGreaterThanMaximum(50);
                var userLastName = lastName!.TruncateIfLengthGreaterThanMaximum(50);
                // The display name is formatted from the untruncated names and only then cut to 50
                // characters.
                var displayName = (await nameParser.FormatDisplayName(firstName, lastName)).TruncateIfLengthGreaterThanMaximum(50);
                return (userFirstName, userLastName, displayName);

            case Tests.MessageProcessor.UserMapping.NameParser.ParseMethod.UseEmailName:
                userFirstName = emailName.TruncateIfLengthGreaterThanMaximum(50);
                userLastName = emailName.TruncateIfLengthGreaterThanMaximum(50);
                displayName = emailName.TruncateIfLengthGreaterThanMaximum(50);
                return (userFirstName, userLastName, displayName);

            default:
                userFirstName = emailAddress.TruncateIfLengthGreaterThanMaximum(50);
                userLastName = emailAddress.TruncateIfLengthGreaterThanMaximum(50);
                displayName = emailAddress.TruncateIfLengthGreaterThanMaximum(50);
                return (userFirstName, userLastName, displayName);
        }
    }

    /// <summary>
    /// Mirrors CreateUserFromDefaults but passes no time zone or user type. When determination is
    /// off, organization 0 is passed as the primary organization without any fallback.
    /// </summary>
    private async Task<IemUser?> CreateUserFromTemplate(string emailAddress, string emailName, string templateId, bool determineOrganization)
    {
        // Organization lookup, the unique id and the names are all computed before the single
        // insert call.
        int organizationId = determineOrganization ? await _organizationMapper.DetermineOrganization(emailAddress) : 0;

        var allowableUserIdFromEmailAddress = GenerateAllowableUserIdFromEmailAddress(emailAddress);
        var userId = await GetAvailableUserId(allowableUserIdFromEmailAddress);

        var (userFirstName, userLastName, displayName) = await ComputeNamesFromEmail(emailAddress, emailName);

        // Create the user from the settings in the template
        var createdUserId = await _userRepository.CreateUserFromTemplate(userId: userId,
                                                  templateId: templateId,
                                                  firstName: userFirstName,
                                                  lastName: userLastName,
                                                  displayName: displayName,
                                                  email: emailAddress,
                                                  primaryOrganizationId: organizationId);

        return await _userRepository.GetByUserId(createdUserId);
    }

    private static string GenerateAllowableUserIdFromEmailAddress(string emailAddress)
    {
        Regex regex = new("[^A-Za-z0-9_\\-\\.\\(\\)\\@]", _userIdCharacterReplacementOptions);

        // Only keep the part before the '@'.
        var replace = emailAddress[..emailAddress.IndexOf('@')];
        // Replace all occurrences of space with '.' to represent an space.
        replace = replace.Replace(' ', '.');
        // Replace all characters that are not allowed with '_'
        return regex.Replace(replace, "_").TruncateIfLengthGreaterThanMaximum(45);
    }

    /// <summary>
    /// Tries the base id first, then appends 1, 2, 3 and so on until the repository reports that
    /// the id does not exist. The suffix always goes on the original base: with "jdoe" and "jdoe1"
    /// taken, the result is "jdoe2". Each candidate costs one Exists call.
    /// </summary>
    private async Task<string> GetAvailableUserId(string userId)
    {
        int nextNumber = 1;
        string availableUserId = userId;
        while (await _userRepository.Exists(availableUserId))
        {
            availableUserId = $"{userId}{nextNumber}";
            nextNumber++;
        }

        return availableUserId;
    }

    private async Task<IemUser?> GetUserFromSpecifiedSubmitAsUser(string? userId)
    {
        // The id is passed with a null-forgiving operator, and a missing user comes back as null.
        return await _userRepository.GetByUserId(userId!);
    }

    /// <summary>
    /// Active Directory is used only when the enabled parameter is true and a server is available;
    /// server availability is not queried when it is disabled. The license check runs before the
    /// directory lookup.
    /// </summary>
    private async Task<IemUser?> TryCreateUserFromActiveDirectory(string emailAddress, string userTypeForLogging)
    {
        var isValidAd = await _parametersRepository.IsActiveDirectoryEnabled();
        if (isValidAd)
        {
            isValidAd = await _activeDirectory.AreAnyServersAvailable();
        }

        if (isValidAd)
        {
            await ThrowLicensingExceptionIfCreateUserWouldViolateLicense();
            var activeDirectoryResult = await _activeDirectory.GetUserForEmail(emailAddress);
            if (activeDirectoryResult.IemUser == null)
            {
                // The directory's error message is used as the log template, with the user type
                // and email address filling its two placeholders in order.
                _logger.Log(LogLevel.Information, activeDirectoryResult.ErrorMessage!, userTypeForLogging, emailAddress);
                // An exact, case-sensitive match; for any other user type a failed lookup just
                // returns null.
                if (userTypeForLogging == "Email Sender")
                {
                    ThrowErrorForActiveDirectoryImportError(emailAddress, userTypeForLogging, activeDirectoryResult);
                }
            }
            else
            {
                _logger.Log(LogLevel.Information, "{userType} user created from Active Directory with id of '{userId}' and email address '{emailAddress}' (pending successful processing of IEM Issue).", userTypeForLogging, activeDirectoryResult.IemUser.Id, activeDirectoryResult.IemUser.EmailAddress);
            }

            return activeDirectoryResult.IemUser;
        }

        // Reached only when Active Directory is disabled or no server responded.
        _logger.Log(LogLevel.Information, "{userTypeForLogging} user not found with email address '{emailAddress}'.", userTypeForLogging, emailAddress);

        return null;
    }

    /// <summary>
    /// Builds the exception text by replacing the literal "{userType}" and "{emailAddress}" tokens
    /// in the directory error message, the same tokens the log call fills as placeholders.
    /// </summary>
    private static void ThrowErrorForActiveDirectoryImportError(string emailAddress, string userTypeForLogging, ActiveDirectoryResult activeDirectoryResult)
    {
        throw new ActiveDirectoryResultException(activeDirectoryResult.ErrorMessage!.Replace("{userType}", userTypeForLogging).Replace("{emailAddress}", emailAddress));
    }

    /// <summary>
    /// The user count is enforced only when the productivity model is enabled; otherwise no limit
    /// is checked here.
    /// </summary>
    private async Task ThrowLicensingExceptionIfCreateUserWouldViolateLicense()
    {
        var details = await _licensingRepository.GetLicenseKeyDetails();
        var isProductivityModelEnabled = details.IsProductivityModelEnabled;

        if (isProductivityModelEnabled)
        {
            var isAvailable = await IsLicenseAvailableToCreateUser();
            if (!isAvailable)
            {
                throw new LicensingException("Tried to create a user for submitter, but it would have exceeded licensed user count");
            }

        }
    }

    /// <summary>
    /// Returns true only when the existing agent count is strictly below the licensed count. With
    /// 10 licenses, 9 existing agents gives true, while 10 gives false and leads to a
    /// LicensingException.
    /// </summary>
    private async Task<bool> IsLicenseAvailableToCreateUser()
    {
        var licenseKeyDetails = await _licensingRepository.GetLicenseKeyDetails();
        return await _licensingRepository.GetExistingAgentCount() < licenseKeyDetails.AgentLicenseCount;
    }
}
