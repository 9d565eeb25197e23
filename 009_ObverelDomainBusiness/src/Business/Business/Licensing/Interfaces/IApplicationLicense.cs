using Obverel.Domain.Licensing;
using Obverel.Domain.LicenseKey.Reader;
using Obverel.Domain.Licensing.Common.LicenseKeyModel;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Licensing.Common.Infrastructure;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IApplicationLicense : IDisposable
{
    #region ApplicationLicenseManager Contract

    /// <summary>
    /// ObveRel allows for an imported user to have the UserTypeID from the license key,
    /// whatever that is defined as.
    /// This is configured upon initialization of the application.
    /// The value of this UserTypeID.
    /// </summary>
    UserType UserTypeForNewImportedUsers { get; }

    /// <summary>
    /// Get the raw license key.
    /// </summary>
    /// <exception cref="ApplicationLicenseNotActiveException">
    /// If the application license is not active, this exception is thrown.
    /// </exception>
    /// <exception cref="LicenseKeyNullTextException">
    /// In cases where the license key is missing,
    /// this exception is thrown.
    /// </exception>
    string LicenseKeyText { get; }

    /// <summary>
    /// A equivalent database version name as of the application license.
    /// </summary>
    string ApplicationVersionName { get; }

    /// <summary>
    /// A equivalent database version ID as of the application license.
    /// </summary>
    int ApplicationVersionID { get; }

    /// <summary>
    /// An ID number that is used to identify a provider of Help Desk
    /// applications;
    /// usually the entity distributing the application to clients
    /// (or to be used in-house, maintained by the department itself).
    /// </summary>
    uint ApplicationID { get; }

    /// <summary>
    /// This In-house help desk assigns a number
    /// to each help desk application license it grants
    /// to itself or to its clients.<br />
    /// A unique number (or none at all) is assigned to a client,
    /// who may or may not want to load additional license keys
    /// over a period of time.
    /// </summary>
    uint FormatID { get; }

    /// <summary>
    /// An ID Number for a particular machine or
    /// (more rarely) for a particular user of the record.
    /// </summary>
    uint HWID { get; }

    /// <summary>
    /// If TRUE, this flag indicates that this application license
    /// is time-limited.
    /// </summary>
    bool IsTimedLicense { get; }

    /// <summary>
    /// True if this application license is a demo version.
    /// This is commonly used to restrain use of the use
    /// to particular date and system resource parameters.
    /// </summary>
    bool IsDemoLicense { get; }

    bool IsNextActionGrandfatherClauseEnabled { get; }

    /// <summary>
    /// The date in which the license expires.
    /// If NONE exists, then a NULL value will exist here.
    /// </summary>
    DateTime? LicenseExpirationDate { get; }

    /// <summary>
    /// The date in which the license was created.
    /// This is use to calculate
    /// the time (and number of days) used
    /// by a demo or time-restricted license.
    /// </summary>
    DateTime? LicenseCreationDate { get; }

    /// <summary>
    /// Is the ObveRel API module enabled?
    /// </summary>
    bool IsAPIModuleEnabled { get; }

    /// <summary>
    /// Is asset management module enabled
    /// </summary>
    bool IsAssetManagementModuleEnabled { get; }

    /// <summary>
    /// Is the ObveRel Active Directory module enabled?
    /// </summary>
    bool IsActiveDirectoryModuleEnabled { get; }

    /// <summary>
    /// Is the ObveRel Billing Module enabled?
    /// </summary>
    bool IsBillingModuleEnabled { get; }

    /// <summary>
    /// Is the ObveRel Support Survey module enabled?
    /// </summary>
    bool IsSupportSurveyModuleEnabled { get; }

    uint AgentsCountParameter { get; }

    uint EndUsersCountParameter { get; }

    uint AssetsCountParameter { get; }

    uint Parameter4Parameter { get; }

    bool IsProductivityModelEnabled { get; }

    int DeploymentEnvironmentParameter { get; }

    LicensingGlobals.DeploymentEnvironments DeploymentEnvironment { get; }

    LicensingGlobals.ApplicationLicenseModels LicenseModel { get; }

    /// <summary>
    /// The description text for the ObveRel license model
    /// that this license represents.
    /// </summary>
    string LicenseModelTextDescription { get; }

    /// <summary>
    /// The text term used for "agent users" in whatever
    /// the ObveRel license model is.
    /// </summary>
    string AgentUserTextDescriptionForLicenseModel { get; }

    /// <summary>
    /// In cases where the license key parameter is 0 or NULL,
    /// this property is false.
    /// </summary>
    bool DoesLicenseKeyApplicationParameterValueExist { get; }

    ApplicationUserPermissions GetApplicationUserPermissionsForUserID(string userID);

    void UpdateUserTypeIDForAllNonSysAdminUsersToAgentUserTypeID(string initiatingUserId);

    void UpdateUserTypeIDForAllTemplatesToEndUserTypeID();

    bool CanUserManageOtherUser(string managingUserId, string managedUserId);

    #endregion

    bool IsLicenseExpired();

    /// <summary>
    /// The number of current designated agents users.
    /// </summary>
    long CurrentDefinedAgentCount { get; }

    /// <summary>
    ///     The number of current designated endusers users.
    /// </summary>
    long CurrentDefinedEndUserCount { get; }
}
