using Dapper;
using FluentValidation.Results;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Licensing;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Licensing.Common.LicenseKeyModel;
using Obverel.Domain.LicenseKey.Reader;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using static Obverel.Domain.Common.Utilities.Utilities;

namespace Obverel.Domain.Business.Licensing
{
    public class ApplicationLicense : IApplicationLicense, IDisposable
    {
        #region Support user id constant.

        private const string _supportUserId = "Obverel~Support";

        #endregion
        private LicenseKeyModel _decodedLicenseKeyModel;

        #region Signed License Response Parameter SQL Statement Field(s)

        private const string _signedLicenseResponseParameterSql =
            "SELECT [p].[ParameterValue] FROM [Parameters] [p] WHERE [p].[Parameter] = 'SignedLicenseResponse'";

        #endregion

        #region LicenseKey Parameter UPDATE SQL Statement Field(s)

        private const string _updateLicenseKeyParameterSql =
            "UPDATE [Parameters] SET [ParameterValue] = @ParameterValue WHERE [Parameter] = 'LicenseKey'";

        #endregion

        #region Static Field(s)

        private static readonly System.Runtime.Caching.MemoryCache _memoryCache =
            System.Runtime.Caching.MemoryCache.Default;

        #endregion

        #region SQL for Retrieving Organization Memberships for a User

        private const string _commandTextToFetchOrganizationMembershipsForUser =
            "SELECT [oucv].[MemberOrgId] [OrganizationId] FROM [vwOrganizationMemberships] [oucv] WHERE [oucv].[UserID] = @UserId";

        #endregion

        #region SQL For Retrieving Primary Organization ID For a User

        private const string _commandTextToRetrievePrimaryOrganizationIdForUser =
            "SELECT [u].[PrimaryOrganizationId] FROM [Users] [u] WHERE [u].[UserID] = @UserID";

        #endregion

        #region SQL For Retrieving IsSysAdmin Flag For a User

        private const string _commandTextToRetrieveIsSysAdminForUser =
            "SELECT [u].[IsSysAdmin] FROM [Users] [u] WHERE [u].[UserID] = @UserID";

        #endregion

        #region SQL For Checking If A User Is A System User

        private const string _commandTextToCheckIfUserIsSystemUser =
            "SELECT CAST(COUNT([u].[SystemUser]) AS BIT) FROM [Users] [u] WHERE [u].[UserID] = @UserID";

        #endregion

        #region In-Memory Cache Misc Constants

        private const double _millisecondsToCacheLicenseKeyExistenceResults = 3000;

        #endregion

        #region Other Statements

        #endregion

        #region SQL Statements

        #region Statements To Retrieve License Key Existence And The License Key Itself From The Application Database

        private const string _commandTextToTestIfLicenseKeyExists = @"SELECT CASE WHEN EXISTS(SELECT * FROM [dbo].[Parameters] WHERE ([Parameter] = 'LicenseKey') AND (LEN(COALESCE([ParameterValue], '')) > 0)) THEN 1 ELSE 0 END AS [DoesLicenseKeyExist]";
        private const string _commandTextToRetrieveLicenseKey = @"SELECT COALESCE([ParameterValue], N'') FROM [dbo].[Parameters] WHERE ([Parameter] = 'LicenseKey')";
        #endregion

        #region Statements To Retrieve Latest Version Database Object(s) From The Application Database

#pragma warning disable IDE0063
        private const string _commandTextToRetrieveLatestVersionName = @"SELECT TOP 1 COALESCE([VersionName], N'') AS [LatestVersionName], COALESCE([VersionID], -1) AS [LatestVersionID] FROM [dbo].[Versions] WHERE ([VersionType] = 'IT') ORDER BY [InstalledDate] DESC";
#pragma warning restore IDE0063

        #endregion

        #region Statements To Retrieve User Counts From The Users Table In The Application Database

        #region Agent-Specific Statements

        private static readonly string _commandTextToRetrieveCountForDefinedAgents = string.Format(@"SELECT COUNT_BIG([UserNbr]) FROM [dbo].[Users] WHERE ([UserTypeID] = {0}) AND ([Inactive] = 0) AND ([RecordType] = 'User') AND (LEN(COALESCE([SystemUser], '')) = 0) AND UserID <> '{1}'", (int)UserType.Agent, _supportUserId);

        #endregion

        #region End User-Specific Statements

        private static readonly string _commandTextToRetrieveCountForDefinedEndUsers = string.Format(@"SELECT COUNT_BIG([UserNbr]) FROM [dbo].[Users] WHERE ([UserTypeID] = {0}) AND ([Inactive] = 0) AND ([RecordType] = 'User') AND (LEN(COALESCE([SystemUser], '')) = 0) AND UserID <> '{1}'", (int)UserType.EndUser, _supportUserId);

        #endregion

        #region Integrated SQL To Support LicenseModel Enum Property

        

        private static readonly string _commandTextToUpdateUserTypeIDForAllNonSysAdminUsersToAgentUserTypeID =
            $"UPDATE [dbo].[Users] SET [UserTypeID] = {(int)UserType.Agent}, ModifiedBy = @ModifiedBy"; //where SysAdmin <> 1 should be the case for agents under the license model that we needed to activate this method

        private static readonly string _commandTextToUpdateUserTypeIDForAllTemplatesToEndUserTypeID =
            $@"UPDATE Users SET UserTypeID = {(int)UserType.EndUser} WHERE RecordType = 'Template'";

        #endregion

        #endregion

        #endregion

        #region Constants

        private const int _resultsetColumnIndexForLatestVersionName = 0;

        private const int _resultsetColumnIndexForLatestVersionID = 1;

        private const int _resultsetIndexForUserOrganizationIDField = 0;

        private const string _doesLicenseKeyExistCacheKey = @"DoesLicenseKeyApplicationParameterValueExist-Cached-Result";

        #endregion

        #region Static Readonly Field(s)

        private readonly string _encodedLicenseKeyText;

        #endregion

        #region Static File-Scoped Field(s)

        private string _applicationVersionName;

        private int _applicationVersionID;

        #endregion

        #region Static Field(s)

        internal static string _connectionString;

        private bool _isDisposed;

        #endregion

        #region "Constructors"

        #region "Public Constructors"

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLicense"/> class.
        /// This constructor will retrieve the license key from the database, and use that
        /// as the basis for constructing this instance.
        /// </summary>
        /// <remarks>
        /// As the constructor used here delegates to one of the others, no other constants will 
        /// be initialized within this constructor.
        /// </remarks>
        public ApplicationLicense() : this(SetLicenseKeyFromDatabase())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLicense"/> class.
        /// </summary>
        /// <param name="licenseKeyText">
        /// A <see cref="string"/> with the value of the license key.
        /// </param>
        /// <remarks>
        /// <para>
        /// This constructor creates an instance of the License class by using the existing application version entry
        /// specified as the pre-installed version of Obverel.
        /// </para>
        /// This method accepts the license key as a parameter, and can be used to support services
        /// that wish to perform an update of the license key stored for the instance.
        /// </remarks>
        public ApplicationLicense(string licenseKeyText)
        {
            _encodedLicenseKeyText = licenseKeyText;
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLicense"/> class.
        /// </summary>
        /// <param name="licenseKeyText">
        /// A <see cref="string"/> with the value of the license key.
        /// </param>
        /// <param name="applicationVersion">
        /// A <see cref="IApplicationVersion"/> representing the application version for the ApplicationLicense.
        /// </param>
        /// <remarks>
        /// This method accepts the license key as a parameter, and can be used to support services
        /// that wish to perform an update of the license key stored for the instance.
        /// </remarks>
        public ApplicationLicense(string licenseKeyText, IApplicationVersion applicationVersion)
        {
            _encodedLicenseKeyText = licenseKeyText;
            Initialize(applicationVersion);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLicense"/> class.
        /// </summary>
        /// <param name="licenseKeyText">
        /// A <see cref="string"/> with the value of the license key.
        /// </param>
        /// <param name="connectionString">
        /// A <see cref="string"/> with the value of the database connection string.
        /// </param>
        /// <remarks>
        /// The connection string is stored for the application, and the license key is then
        /// retrieved from the database using that connection string.
        /// </remarks>
        public ApplicationLicense(string licenseKeyText, string connectionString)
        {
            _connectionString = connectionString;
            _encodedLicenseKeyText = SetLicenseKeyFromDatabase();
            Initialize();
        }

        #endregion

        #endregion

        #region Static Function(s)

        private static ApplicationVersion RetrieveApplicationVersionDataFromDatabase()
        {
            ApplicationVersion version = null;

            using (SqlConnection connection = new(DatabaseConnectionString))
            {
                using SqlCommand command = new(_commandTextToRetrieveLatestVersionName, connection)
                {
                    CommandType = CommandType.Text
                };

                connection.Open();

                using SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);

                while (reader.Read())
                {
                    version = new ApplicationVersion(reader.GetFieldValue<string>(_resultsetColumnIndexForLatestVersionName), reader.GetFieldValue<int>(_resultsetColumnIndexForLatestVersionID));

                    //Only the First Row Detected In The ResultSet Returned From The Backend will be processed, so we exit the loop after the first iteration of processing ends.
                    break;
                }
            }

            return version;
        }

        #endregion

        #region Instance Function(s)

        /// <summary>
        /// Gets the decoded license key model property value or default.
        /// </summary>
        /// <typeparam name="T">
        /// A <see cref="Type"/> representing the type of the property value.
        /// </typeparam>
        /// <param name="licenseKeyModelPropertyValueRetrieverFunc">
        /// The license key model property value retriever function.
        /// </param>
        /// <param name="defaultPropertyValue">
        /// The default property value.
        /// </param>
        /// <returns></returns>
        private T GetDecodedLicenseKeyModelPropertyValueOrDefault<T>(Func<LicenseKeyModel, T> licenseKeyModelPropertyValueRetrieverFunc, T defaultPropertyValue)
        {
            return _decodedLicenseKeyModel == null ? defaultPropertyValue : licenseKeyModelPropertyValueRetrieverFunc(_decodedLicenseKeyModel);
        }

        /// <summary>
        /// Decodes the license key text.
        /// </summary>
        /// <param name="licenseKeyText">
        /// A <see cref="string"/> representing the license key.
        /// </param>
        private void DecodeLicenseKeyText(string licenseKeyText)
        {
            _decodedLicenseKeyModel = LicenseKeyReader.Decode(licenseKeyText);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="applicationVersion">
        /// The application version to use, or null to retrieve it from the database.
        /// </param>
        private void Initialize(IApplicationVersion? applicationVersion = null)
        {
            DecodeLicenseKeyText(_encodedLicenseKeyText);

            applicationVersion ??= RetrieveApplicationVersionDataFromDatabase();

            _applicationVersionName = applicationVersion.VersionName;
            _applicationVersionID = applicationVersion.VersionId;
        }

        /// <summary>
        /// Sets the license key from database.
        /// </summary>
        private static string SetLicenseKeyFromDatabase()
        {
            LicensingServiceJwtInteractor licensingServiceJwtInteractor = new(new EmbeddedResources(), new RsaWrapper());
            string licenseKey = ExecuteCommandToProduceScalarResult<string>(DatabaseConnectionString, _commandTextToRetrieveLicenseKey, null);
            string signedLicenseResponse = ExecuteCommandToProduceScalarResult<string>(DatabaseConnectionString, _signedLicenseResponseParameterSql, null);

            try
            {
                AuthorizeResponseDetails response = licensingServiceJwtInteractor.GetDecodedAuthorizeResponse(signedLicenseResponse);

                if (!licenseKey.Equals(response.LicenseKey))
                {
                    Dictionary<string, object> parameters = new() { { "ParameterValue", response.LicenseKey } };
                    _ = ExecuteNonQueryCommand(DatabaseConnectionString, _updateLicenseKeyParameterSql, parameters);
                }

                return response.LicenseKey;
            }
            catch
            {

            }

            return string.Empty;
        }

        #endregion

        #region Static Method(s)

        /// <summary>
        /// Creates the license key object from license key text.
        /// </summary>
        /// <param name="licenseKeyText">
        /// A <see cref="string"/> representing the license key to evaluate.
        /// </param>
        /// <param name="applicationVersion">
        /// A <see cref="ApplicationVersion"/> with the value of the active application version.
        /// </param>
        /// <returns>
        /// A <see cref="ApplicationLicense"/> object built from the license text.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the license text is not specified.
        /// </exception>
        public static ApplicationLicense CreateLicenseKeyFromLicenseKeyText(string licenseKeyText, ApplicationVersion applicationVersion)
        {
            if (string.IsNullOrWhiteSpace(licenseKeyText))
            {
                const string errorMessage = "The license key specified is null, empty, or composed entirely of whitespace characters.";

                throw new ArgumentNullException(nameof(licenseKeyText), errorMessage);
            }

            //Create the License object from the license text.
            ApplicationLicense license = new(licenseKeyText, applicationVersion);

            return license;
        }

        /// <summary>
        /// Invalidates the cache entry for does license key exist.
        /// </summary>
        public static void InvalidateCacheEntryForDoesLicenseKeyExist()
        {
            _memoryCache.Remove(_doesLicenseKeyExistCacheKey, null);
        }

        /// <summary>
        /// Gets the application user permissions for user identifier.
        /// </summary>
        /// <param name="userID">
        /// A <see cref="string"/> with the user id value.
        /// </param>
        /// <returns>
        /// A <see cref="ApplicationUserPermissions"/> with the application user permissions for the specified user identifier.
        /// </returns>
        public ApplicationUserPermissions GetApplicationUserPermissionsForUserID(string userID)
        {
            ApplicationUserPermissions applicationUserPermissions = ApplicationUserPermissionsInteractor.GetApplicationUserPermissionsForUserID(_decodedLicenseKeyModel, userID, shouldDisregardActiveStatus: false, DatabaseConnectionString);

            return applicationUserPermissions;
        }

        /// <summary>
        /// Updates the user type identifier for all non sys admin users to agent user type identifier.
        /// </summary>
        /// <param name="initiatingUserId">
        /// The initiating user identifier.
        /// </param>
        public void UpdateUserTypeIDForAllNonSysAdminUsersToAgentUserTypeID(string initiatingUserId)
        {
            Dictionary<string, object> parameters = new() { { "ModifiedBy", initiatingUserId } };
            _ = ExecuteNonQueryCommand(DatabaseConnectionString, _commandTextToUpdateUserTypeIDForAllNonSysAdminUsersToAgentUserTypeID,
                parameters);
        }

        /// <summary>
        /// Updates the user type identifier for all license templates to the end user type identifier.
        /// </summary>
        public void UpdateUserTypeIDForAllTemplatesToEndUserTypeID()
        {
            _ = ExecuteNonQueryCommand(DatabaseConnectionString, _commandTextToUpdateUserTypeIDForAllTemplatesToEndUserTypeID);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString() => _decodedLicenseKeyModel?.ToString() ?? base.ToString();

        /// <summary>
        /// Determines if a specified user can manage another specified user.
        /// </summary>
        /// <param name="managingUserId">
        /// The user who is performing the management action.
        /// </param>
        /// <param name="managedUserId">
        /// The user who is being managed.
        /// </param>
        /// <returns></returns>
        public bool CanUserManageOtherUser(string managingUserId, string managedUserId)
        {
            bool canManage = false;

            ApplicationUserPermissions managingUserPermissions = GetApplicationUserPermissionsForUserID(managingUserId);
            bool hasAdministrateRole = managingUserPermissions.CalculatedUserPermissions.TryGetValue("CanAdministrate", out bool canAdministrate) && canAdministrate;
            bool hasReadOnlyAdminRole = managingUserPermissions.CalculatedUserPermissions.TryGetValue("ReadOnlyAdmin", out bool isReadOnlyAdmin) && isReadOnlyAdmin;

            if (!hasReadOnlyAdminRole && (hasAdministrateRole || HasUserAdministrationRoleOverOtherUser(managingUserPermissions, managingUserId, managedUserId)))
            {
                canManage = true;
            }

            return canManage;
        }

        /// <summary>
        /// Determines if the license expiration date has passed.
        /// </summary>
        /// <returns>
        /// A <see cref="bool"/> value indicating whether the license
        /// expiration date has passed.
        /// </returns>
        public bool IsLicenseExpired()
        {
            return LicenseExpirationDate.HasValue && LicenseExpirationDate <= DateTime.Now;
        }

        /// <summary>
        /// Determines if a specified user has permission to manage another specified user.
        /// </summary>
        /// <param name="managingUserPermissions">
        /// The permissions of the managing user.
        /// </param>
        /// <param name="managingUserId">
        /// The user who is performing the management action.
        /// </param>
        /// <param name="managedUserId">
        /// The user who is being managed.
        /// </param>
        /// <returns></returns>
        private bool HasUserAdministrationRoleOverOtherUser(ApplicationUserPermissions managingUserPermissions, string managingUserId, string managedUserId)
        {
            bool hasAdministerUserRole = managingUserPermissions.CalculatedUserPermissions.TryGetValue("CanAdministerUsersInOrganization", out bool isAdministerUserRole) && isAdministerUserRole;

            return hasAdministerUserRole && HasUserAdministrationRoleOverOtherOrganization(managingUserId, managedUserId) && IsOtherUserNotAdministratorUser(managedUserId);
        }

        /// <summary>
        /// Determines if the specified user ID belongs to a System Administrator, or
        /// is tagged as the System User.
        /// </summary>
        /// <param name="managedUserId">
        /// The user being managed by the managing user.
        /// </param>
        /// <returns></returns>
        private bool IsOtherUserNotAdministratorUser(string managedUserId)
        {
            ApplicationUserPermissions managedUserPermissions = GetApplicationUserPermissionsForUserID(managedUserId);
            bool hasAdministrateRole = managedUserPermissions.CalculatedUserPermissions.TryGetValue("CanAdministrate", out bool canAdministrate) && canAdministrate;

            return !hasAdministrateRole && !GetIsSysAdminForUser(managedUserId) && !IsUserSystemUser(managedUserId);
        }

        /// <summary>
        /// Determines if the managing user has the ability to administer users in the other user's organization.
        /// </summary>
        /// <param name="managingUserId">
        /// The user who is performing the management action.
        /// </param>
        /// <param name="managedUserId">
        /// The user who is being managed.
        /// </param>
        /// <returns></returns>
        private static bool HasUserAdministrationRoleOverOtherOrganization(string managingUserId, string managedUserId)
        {
            int? managedUserPrimaryOrgId = GetPrimaryOrganizationIdForUser(managedUserId);

            return managedUserPrimaryOrgId.HasValue && managingUserId != null && GetOrgMembershipsForUser(managingUserId).Contains(managedUserPrimaryOrgId.Value);
        }

        /// <summary>
        /// Gets the list of org ids for org memberships that the user has.
        /// </summary>
        /// <param name="userId">
        /// The user id whose org memberships we're requesting.
        /// </param>
        /// <returns></returns>
        private static IEnumerable<int> GetOrgMembershipsForUser(string userId)
        {
            return ExecuteProcedureCommandToProduceResultSet(
                DatabaseConnectionString,
                connection => GenerateCommandTextForRetrievingOrgIDsForUser(connection, userId),
                reader => GetResultsForOrgMembershipsForOrgID(reader).ToList(), CommandBehavior.SingleResult);
        }

        /// <summary>
        /// Gets the list of OrganizationIDs for memberships that the user has.
        /// </summary>
        /// <param name="reader">
        /// A data reader containing the user's organization memberships.
        /// </param>
        /// <returns></returns>
        private static IEnumerable<int> GetResultsForOrgMembershipsForOrgID(IDataReader reader)
        {
            if (reader != null && reader.Read())
            {
                yield return GetReaderColumnValueOrDefault(reader, _resultsetIndexForUserOrganizationIDField, reader.GetInt32, 0);
            }
        }

        /// <summary>
        /// Generates the command text for retrieving organization IDs for a user.
        /// </summary>
        /// <param name="connection">
        /// The database connection, supplied by the calling method.
        /// </param>
        /// <param name="userId">
        /// The user id of whose organization we're requesting.
        /// </param>
        /// <returns></returns>
        private static SqlCommand GenerateCommandTextForRetrievingOrgIDsForUser(SqlConnection connection, string userId)
        {
            SqlCommand command = new()
            {
                Connection = connection,
                CommandType = CommandType.Text,
                CommandText = _commandTextToFetchOrganizationMembershipsForUser
            };

            _ = command.Parameters.AddWithValue("UserId", userId);
            return command;
        }

        /// <summary>
        /// Gets the primary organization id for the user.
        /// </summary>
        /// <param name="userId">
        /// The user id whose primary org id we're requesting.
        /// </param>
        /// <returns></returns>
        private static int? GetPrimaryOrganizationIdForUser(string userId)
        {
            Dictionary<string, object> parameters = new() { { "UserID", userId } };
            return ExecuteCommandToProduceScalarResult<int?>(DatabaseConnectionString, _commandTextToRetrievePrimaryOrganizationIdForUser, parameters);
        }

        /// <summary>
        /// Gets the IsSysAdmin flag for the user.
        /// </summary>
        /// <param name="userId">
        /// The user id whose IsSysAdmin flag we're requesting.
        /// </param>
        /// <returns></returns>
        private static bool GetIsSysAdminForUser(string userId)
        {
            Dictionary<string, object> parameters = new() { { "UserID", userId } };
            return ExecuteCommandToProduceScalarResult<bool>(DatabaseConnectionString, _commandTextToRetrieveIsSysAdminForUser, parameters);
        }

        /// <summary>
        /// Determines if the `user id` field contents belongs to the system user.
        /// </summary>
        /// <param name="userId">
        /// The user ID to be evaluated for being the 'System User'.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/> value indicating if the user ID matches the system
        /// user contents.
        /// </returns>
        private static bool IsUserSystemUser(string userId)
        {
            Dictionary<string, object> parameters = new() { { "UserID", userId } };
            return ExecuteCommandToProduceScalarResult<bool>(DatabaseConnectionString, _commandTextToCheckIfUserIsSystemUser, parameters);
        }

        #endregion

        #region Instance Implicit Interface Property/Indexer/Event(s)

        public long CurrentDefinedAgentCount => ExecuteCommandToProduceScalarResult<long>(DatabaseConnectionString, _commandTextToRetrieveCountForDefinedAgents);

        public long CurrentDefinedEndUserCount => ExecuteCommandToProduceScalarResult<long>(DatabaseConnectionString, _commandTextToRetrieveCountForDefinedEndUsers);

        public UserType UserTypeForNewImportedUsers => _decodedLicenseKeyModel.IsProductivityModelEnabled ? UserType.Agent : UserType.EndUser;

        #endregion

        #region Instance Public Interface Property/Indexer/Event(s)

        public string LicenseKeyText => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.LicenseKeyText, string.Empty);

        public uint ApplicationID => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.ApplicationID, (uint)0);

        public uint FormatID => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.FormatID, (uint)0);

        public uint HWID => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.HWID, (uint)0);

        public bool IsTimedLicense => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsTimedLicense, false);

        public DateTime? LicenseExpirationDate =>
            GetDecodedLicenseKeyModelPropertyValueOrDefault<DateTime?>(licenseKeyModel => licenseKeyModel.LicenseExpirationDate, null);

        public DateTime? LicenseCreationDate =>
            GetDecodedLicenseKeyModelPropertyValueOrDefault<DateTime?>(licenseKeyModel => licenseKeyModel.LicenseCreationDate, null);

        public string ApplicationVersionName => _applicationVersionName;

        public int ApplicationVersionID => _applicationVersionID;

        public bool IsAPIModuleEnabled => true;

        public bool IsAssetManagementModuleEnabled => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsAssetManagementModuleEnabled, false);

        public bool IsActiveDirectoryModuleEnabled => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsActiveDirectoryModuleEnabled, false);

        public bool IsBillingModuleEnabled => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsBillingModuleEnabled, false);

        public bool IsSupportSurveyModuleEnabled =>
            GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsSupportSurveyModuleEnabled, false);

        public LicensingGlobals.ApplicationLicenseModels LicenseModel =>
            _decodedLicenseKeyModel.IsProductivityModelEnabled ? LicensingGlobals.ApplicationLicenseModels.Productivity : LicensingGlobals.ApplicationLicenseModels.Support;

        public string LicenseModelTextDescription => IsProductivityModelEnabled ? "Team" : "Support";

        public string AgentUserTextDescriptionForLicenseModel => IsProductivityModelEnabled ? "User" : "Agent";

        public bool DoesLicenseKeyApplicationParameterValueExist
        {
            get
            {
                Lazy<bool> lazyValue = new(() => ExecuteCommandToProduceScalarResult<int>(DatabaseConnectionString, _commandTextToTestIfLicenseKeyExists) == 1);

                return (_memoryCache.AddOrGetExisting(_doesLicenseKeyExistCacheKey, lazyValue, DateTime.Now.AddMilliseconds(_millisecondsToCacheLicenseKeyExistenceResults)) as Lazy<bool> ?? lazyValue).Value;
            }
        }

        public uint AgentsCountParameter => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.AgentsCount, (uint)0);

        public uint EndUsersCountParameter => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.EndUsersCount, (uint)0);

        public uint AssetsCountParameter => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.AssetsCount, (uint)0);

        public uint Parameter4Parameter => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.ProductivityModelParameterValue, (uint)0);

        public int DeploymentEnvironmentParameter => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.DeploymentEnvironmentParameterValue, 0);

        public LicensingGlobals.DeploymentEnvironments DeploymentEnvironment => (LicensingGlobals.DeploymentEnvironments)DeploymentEnvironmentParameter;

        public bool IsProductivityModelEnabled => Parameter4Parameter == 1;

        public bool IsNextActionGrandfatherClauseEnabled => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsNextActionGrandfatherClauseEnabled, false);

        public bool IsDemoLicense => GetDecodedLicenseKeyModelPropertyValueOrDefault(licenseKeyModel => licenseKeyModel.IsDemoLicense, false);

        #endregion

        #region Instance "Protected" Property/Indexer/Event(s)

        #endregion

        #region Static "Private" Property/Indexer/Event(s)

        #endregion

        #region Instance "Private" Property/Indexer/Event(s)

        #endregion

        #region Static Public Property/Indexer/Event(s)

        public static string? DatabaseConnectionString => _connectionString ??
            throw new InvalidOperationException(
                "The database connection string has not been set.");

        #endregion

        #region Static Enumerator(s)

        #endregion

        #region Static Operator(s)

        #endregion

        #region Static Explicit/Implicit Converter(s)

        #endregion

        #region Static Public Method(s)

        public static void SetConnectionString(string connectionString)
        {
            _connectionString = connectionString;
        }

        public static readonly IImmutableDictionary<string, Func<IApplicationLicense, bool>> ExtraFeatureNames = new Dictionary<string, Func<IApplicationLicense, bool>>
        {
            { "IsPremiseDeployment", atsl => atsl.DeploymentEnvironment is LicensingGlobals.DeploymentEnvironments.Premise },

            { "IsCloudDeployment", atsl => atsl.DeploymentEnvironment is LicensingGlobals.DeploymentEnvironments.Cloud },

            { "IsProductivityModelApplied", atsl => atsl.IsProductivityModelEnabled },

            { nameof(IApplicationLicense.IsDemoLicense), atsl => atsl.IsDemoLicense },

            { nameof(IApplicationLicense.IsNextActionGrandfatherClauseEnabled), atsl => atsl.IsNextActionGrandfatherClauseEnabled }
        }
        .ToImmutableDictionary();

        public static readonly IImmutableDictionary<string, Func<IApplicationLicense, bool>> ModuleEnabledStateGeneratingFunctions = new Dictionary<string, Func<IApplicationLicense, bool>> 
        { 
            { nameof(IApplicationLicense.IsActiveDirectoryModuleEnabled), atsl => atsl.IsActiveDirectoryModuleEnabled }, 

            { nameof(IApplicationLicense.IsAPIModuleEnabled), atsl => atsl.IsAPIModuleEnabled }, 

            { nameof(IApplicationLicense.IsAssetManagementModuleEnabled), atsl => atsl.IsAssetManagementModuleEnabled }, 

            { nameof(IApplicationLicense.IsBillingModuleEnabled), atsl => atsl.IsBillingModuleEnabled }, 

            { nameof(IApplicationLicense.IsSupportSurveyModuleEnabled), atsl => atsl.IsSupportSurveyModuleEnabled } 
        }
        .ToImmutableDictionary();

        #endregion

        #region Instance Public Method(s)

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
        }

        #endregion

        #region Instance Implicit/Explicit Interface Methods

        #endregion

        #region Instance "Internal" Method(s)

        #endregion

        #region Instance "Protected" Virtual Method(s)

        #endregion

        #region Instance "Private" Method(s)

        #endregion

        #region Instance Nested Type(s)

        #endregion
    }
}
