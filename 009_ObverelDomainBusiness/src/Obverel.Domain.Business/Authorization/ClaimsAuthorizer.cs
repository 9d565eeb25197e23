/*
 * Decides whether a user may perform an action named by an AuthorizationClaim by combining several
 * checks: a license-compliance gate, feature switches read from application parameters, per-user
 * licensing permissions, an agent requirement and module licensing. Authorize runs these checks in
 * order and stops at the first failure. AreFeaturesRequiredByClaimEnabled and
 * DoesUserHavePermissionsRequiredByClaim can also be called alone, and each repeats the compliance
 * gate itself. Claims that depend on one permission or one parameter are looked up in static
 * tables, while claims with combined rules go through two switch methods. A claim that appears in
 * no table and no switch is allowed once the compliance gate passes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.Authorization
{
    /// <summary>
    /// The only instance state is the six read-only collaborator references set by the constructor.
    /// The claim tables are static and shared by every instance, and no method writes to any field
    /// after construction.
    /// </summary>
    public class ClaimsAuthorizer : IClaimsAuthorizer
    {
        /// <summary>
        /// Answers the per-user questions IsUserSysAdmin and DoesUserHavePermission that every role
        /// helper below combines. This class keeps no copy of the answers, so a single claim can
        /// make several calls for the same user.
        /// </summary>
        private readonly IApplicationLicenseInteractor _licenseInteractor;
        /// <summary>
        /// Reads application parameters in two forms. It reads booleans for the feature switches in
        /// IsFeatureEnabledForClaim, ValidateCheckForMultipleFeaturesEnabled and a few role rules,
        /// and it reads a string for the SystemDeleteAbility setting used by the delete helpers.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameterInteractor;
        /// <summary>
        /// Supplies the UserInfoForClaimCheck record whose Id, IsAgent, AuthenticationType and
        /// PrimaryOrganizationId drive the permission path. It is loaded once per permission check.
        /// </summary>
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Used only to look up the initiating user's primary organization. That organization's
        /// IsInternal flag decides the organization and knowledge-visibility claims.
        /// </summary>
        private readonly IOrganizationRepository _organizationRepository;
        /// <summary>
        /// Provides the module licensing flags, the productivity-model flag that makes every user
        /// count as an agent, and the deployment environment checked for
        /// SecureStorageProviderSysHealthModule.
        /// </summary>
        private readonly IApplicationLicense _applicationLicense;
        /// <summary>
        /// Provides the compliance details behind the gate. Every public method applies this gate
        /// before its other checks, except AreFeaturesRequiredByClaimLicensed.
        /// </summary>
        private readonly ICachedLicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;

        /// <summary>
        /// Stores the six collaborators without null checks. A missing collaborator therefore shows
        /// up as a NullReferenceException at its first use, not at construction.
        /// </summary>
        public ClaimsAuthorizer(IApplicationLicenseInteractor licenseInteractor, 
            IApplicationLicense applicationLicense,
            IApplicationParameterInteractor parameterInteractor,
            IUserRepository userRepository,
            IOrganizationRepository organizationRepository,
            ICachedLicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor)
        {
            _licenseInteractor = licenseInteractor;
            _applicationLicense = applicationLicense;
            _parameterInteractor = parameterInteractor;
            _userRepository = userRepository;
            _organizationRepository = organizationRepository;
            _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
        }

        /// <summary>
        /// Full check for one claim. The steps run in a fixed order and stop at the first false:
        /// compliance, feature switches, user permissions, then module licensing. Example: take
        /// SlaCreate on a compliant install with UseServiceLevelAgreements on. A user holding
        /// AdminAll and also AdminReadOnly, but not a system administrator, passes the feature
        /// step. The user then fails in ValidateComplexCheckForUserPermission, because IsTrueAdmin
        /// refuses that combination, so the result is false.
        /// </summary>
        public async Task<bool> Authorize(AuthorizationClaim claim, IUserIds initiatingUser)
        {
            // Do not allow any commands if the license is out of compliance
            if (await IsLicenseOutOfComplianceForClaim(claim))
            {
                // Returned before any user or parameter lookup. A non-compliant install therefore
                // refuses every claim except the four exempted in
                // IsLicenseOutOfComplianceForClaim.
                return false;
            }

            // The callee runs the compliance check again, which is what lets it be called on its
            // own. On this path the compliance details are therefore requested a second time here
            // and a third time in the permission step.
            var authorized = await AreFeaturesRequiredByClaimEnabled(claim);

            if (authorized)
            {
                // Reached only when the feature switches allow the claim. It reads
                // initiatingUser.Id, so a null initiatingUser throws here instead of returning
                // false. The null-user cases in the switch react to the repository giving no
                // record for this id, not to initiatingUser itself being null.
                authorized = await DoesUserHavePermissionsRequiredByClaim(claim, initiatingUser.Id);
            }

            // DoesUserHavePermissionsRequiredByClaim already ends with this licensing check, so
            // when it returns true the check is evaluated a second time. When authorized is false,
            // the && stops before reaching it.
            return authorized && AreFeaturesRequiredByClaimLicensed(claim);
        }


        /// <summary>
        /// Allows turning a feature on only for system administrators. Unlike the claim-based
        /// methods, it uses the unfiltered compliance check, so no claim is exempt. A null claim
        /// counts as licensed, which leaves compliance and IsSysAdmin to decide.
        /// </summary>
        public async Task<bool> IsUserAuthorizedToEnableFeature(string initiatingUserId, AuthorizationClaim? claim)
        {
            // Do not allow any commands if the license is out of compliance
            if (await IsLicenseOutOfCompliance())
            {
                // Even LicenseKeyUpdate, which the claim-based methods exempt, is refused here
                // while the install is out of compliance.
                return false;
            }

            // IsSysAdmin is evaluated first, so licensing is read only for system administrators.
            // A true administrator who is not a system administrator gets false for any claim.
            return IsSysAdmin(initiatingUserId) && AreFeaturesRequiredByClaimLicensed(claim);
        }

        /// <summary>
        /// Answers whether the features a claim depends on are switched on, without looking at any
        /// user. It applies the claim-filtered compliance gate first.
        /// </summary>
        public async Task<bool> AreFeaturesRequiredByClaimEnabled(AuthorizationClaim claim)
        {
            // Do not allow any commands if the license is out of compliance
            if (await IsLicenseOutOfComplianceForClaim(claim))
            {
                // Returns before any application parameter is read.
                return false;
            }

            // Both steps must pass. IsFeatureEnabledForClaim handles claims tied to one parameter
            // and returns true for the rest. ValidateCheckForMultipleFeaturesEnabled then requires
            // two parameters for its listed claims. Example: CustomFormAttachmentUpload has no
            // parameter-table entry, so the first step gives true, and the second step is true
            // only when UseAttachments and UseCustomForms are both on. A claim can sit in both
            // places, as SingleSignOnConfigurationUpdate does, giving up to three parameter reads.
            return IsFeatureEnabledForClaim(claim) && ValidateCheckForMultipleFeaturesEnabled(claim);
        }

        /// <summary>
        /// Loads the user record and primary organization, then requires every user-level rule to
        /// pass: the permission table, the combined-rule switch, the agent requirement and module
        /// licensing. The organization is fetched before it is known whether the claim needs it. So
        /// every call past the compliance gate makes both repository queries, unless
        /// PrimaryOrganizationId is 0.
        /// </summary>
        public async Task<bool> DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim claim, string initiatingUserId)
        {
            // Do not allow any commands if the license is out of compliance
            if (await IsLicenseOutOfComplianceForClaim(claim))
            {
                return false;
            }

            // The code below treats a null record as possible and uses ?. or ?? on it. However,
            // most cases in ValidateComplexCheckForUserPermission read initiatingUser.Id or
            // IsAgent directly.
            UserInfoForClaimCheck initiatingUser = (await _userRepository.GetUserInfoForClaimCheck(initiatingUserId));

            // Stays null when the user's PrimaryOrganizationId is 0 or the search returns no item.
            // The knowledge-visibility cases in the switch read IsInternal from it without a null
            // check.
            Obverel.Domain.Models.Organization.ExistingOrganization existingOrganization = null;

            // initiatingUser?.PrimaryOrganizationId is nullable, so a missing user gives null, and
            // null != 0 is true. The lookup therefore still runs, and the ?? 0 below makes the
            // filter Id equals 0. For a user whose PrimaryOrganizationId is 0, the comparison is
            // false and no query is made.
            if (initiatingUser?.PrimaryOrganizationId != 0)
            {
                // Builds an exact-match IntFilter on Id with a single value and takes the first
                // item of the page. The ?. on the result and on Items leaves existingOrganization
                // null, instead of throwing, when either is missing.
                existingOrganization = (await _organizationRepository.GetPaged(new OrganizationFilter { Id = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { initiatingUser?.PrimaryOrganizationId ?? 0 } } }))?.Items?.FirstOrDefault();
            }

            // The && chain runs left to right and stops at the first false, so the switch, which
            // can dereference initiatingUser, runs only after the table check passes. Example: for
            // BillingRateDelete, a user without Billing fails in DoesUserHavePermissionForClaim
            // and the delete setting is never read. When no record was found, null is passed as
            // the id, and IsAgent defaults to false.
            return DoesUserHavePermissionForClaim(claim, initiatingUser?.Id) && ValidateComplexCheckForUserPermission(claim, initiatingUser, existingOrganization)
                                   && DoesUserMeetAgentRequirements(claim, initiatingUser?.IsAgent ?? false)
                                   && AreFeaturesRequiredByClaimLicensed(claim);
        }

        /// <summary>
        /// Maps each listed claim to a license module and returns that module's flag from the
        /// application license. This is the only step that depends on those flags rather than on
        /// parameters or on the user. It is synchronous and skips the compliance gate.
        /// </summary>
        public bool AreFeaturesRequiredByClaimLicensed(AuthorizationClaim? claim)
        {
            // A null claim is treated as needing no module. This is what lets
            // IsUserAuthorizedToEnableFeature be called without a claim.
            if (claim == null) return true;
            // Switching on the nullable value matches each case against the underlying enum value.
            // Any claim not listed falls through to the true below.
            switch (claim)
            {
                case AuthorizationClaim.ServiceCatalogCreate:
                case AuthorizationClaim.ServiceCatalogView:
                case AuthorizationClaim.ServiceCatalogItemRequestNonAuthenticated:
                case AuthorizationClaim.ServiceCatalogItemView:
                case AuthorizationClaim.ServiceCatalogEdit:
                case AuthorizationClaim.ServiceCatalogDelete:
                case AuthorizationClaim.ServiceCatalogItemCreate:
                case AuthorizationClaim.ServiceCatalogItemEdit:
                case AuthorizationClaim.ServiceCatalogItemDelete:
                case AuthorizationClaim.ServiceCatalogItemCategoryCreate:
                case AuthorizationClaim.ServiceCatalogItemCategoryUpdate:
                case AuthorizationClaim.ServiceCatalogItemCategoryDelete:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneeCreate:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneeDelete:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneesView:
                case AuthorizationClaim.ServiceCatalogItemRequesterCreate:
                case AuthorizationClaim.ServiceCatalogItemRequesterDelete:
                    // Service catalog claims depend on the billing module flag.
                    // EnableServiceCatalog is checked separately through the parameter table for
                    // every claim here, so the flag and the parameter must both allow the claim.
                    return _applicationLicense.IsBillingModuleEnabled; // If they are not licensed, they should not have any of the above.
                case AuthorizationClaim.AssetSearch:
                case AuthorizationClaim.AssetExport:
                case AuthorizationClaim.AssetViewDetail:
                case AuthorizationClaim.AssetTypeAll:
                case AuthorizationClaim.AssetStatusAll:
                case AuthorizationClaim.AssetConditionAll:
                case AuthorizationClaim.AssetManufacturerAll:
                case AuthorizationClaim.AssetModelAll:
                case AuthorizationClaim.AssetVendorAll:
                case AuthorizationClaim.AssetContractAll:
                case AuthorizationClaim.AssetContractGet:
                case AuthorizationClaim.AssetSoftwareAll:
                case AuthorizationClaim.AssetLicenseAll:
                case AuthorizationClaim.AssetLeaseAll:
                case AuthorizationClaim.AssetWarrantyAll:
                case AuthorizationClaim.AssetAll:
                case AuthorizationClaim.AssetGet:
                case AuthorizationClaim.AssetHistoryAll:
                case AuthorizationClaim.AssetHistoryGet:
                case AuthorizationClaim.AssetPaged:
                case AuthorizationClaim.AssetImport:
                case AuthorizationClaim.AssetOwnerHistoryAll:
                case AuthorizationClaim.AssetOwnerHistoryGet:
                case AuthorizationClaim.AssetBulkUpdate:
                case AuthorizationClaim.AssetIssueRelationshipView:
                case AuthorizationClaim.AssetLocationAll:
                case AuthorizationClaim.AssetDepreciationView:
                case AuthorizationClaim.AssetMaintenanceView:
                case AuthorizationClaim.AssetAuditView:
                case AuthorizationClaim.AssetSettingsGet:
                    // AssetIssueRelationshipView is in this group, so it also needs both
                    // parameters named in ValidateCheckForMultipleFeaturesEnabled. The asset write
                    // claims such as AssetCreate and AssetAttachmentUpload are not listed and are
                    // not gated by this flag.
                    return _applicationLicense.IsAssetManagementModuleEnabled; // If they are not licensed, they should not have any of the above.
                case AuthorizationClaim.ActiveDirectoryServerAll:
                case AuthorizationClaim.ActiveDirectoryServerGet:
                case AuthorizationClaim.ActiveDirectoryServerTest:
                case AuthorizationClaim.ActiveDirectoryServerDelete:
                case AuthorizationClaim.ActiveDirectoryServerSave:
                case AuthorizationClaim.ActiveDirectoryGroupAll:
                case AuthorizationClaim.ActiveDirectoryGroupGet:
                case AuthorizationClaim.ActiveDirectoryGroupSearch:
                case AuthorizationClaim.ActiveDirectoryGroupDelete:
                case AuthorizationClaim.ActiveDirectoryGroupSave:
                case AuthorizationClaim.ActiveDirectoryMappingAll:
                case AuthorizationClaim.ActiveDirectoryMappingGet:
                case AuthorizationClaim.ActiveDirectoryMappingPaged:
                case AuthorizationClaim.ActiveDirectoryMappingDelete:
                case AuthorizationClaim.ActiveDirectorySynchronizationRead:
                case AuthorizationClaim.ActiveDirectorySynchronizationCreate:
                case AuthorizationClaim.ActiveDirectoryUserRead:
                case AuthorizationClaim.ActiveDirectoryUserUpdate:
                case AuthorizationClaim.ActiveDirectoryScheduleAll:
                case AuthorizationClaim.ActiveDirectoryScheduleGet:
                case AuthorizationClaim.ActiveDirectoryLogView:
                case AuthorizationClaim.ActiveDirectoryScheduleDelete:
                    // Active Directory claims also need EnableActiveDirectory from the parameter
                    // table. Their read and write variants each have a separate role rule in the
                    // combined-rule switch.
                    return _applicationLicense.IsActiveDirectoryModuleEnabled; // If they are not licensed, they should not have any of the above.
                case AuthorizationClaim.SupportSurveyEditPage:
                case AuthorizationClaim.SupportSurveyPublicAccessToken:
                case AuthorizationClaim.SupportSurveyPublicClose:
                case AuthorizationClaim.SupportSurveyPublicRetrieve:
                    // Only these four survey claims, which also appear in both static tables, are
                    // gated by this flag. SupportSurveyAll, SupportSurveyCreate,
                    // SupportSurveyDelete and the other survey administration claims are not.
                    return _applicationLicense.IsSupportSurveyModuleEnabled; // If they are not licensed, they should not have any of the above.
            }

            // Default for every other claim, including the issue, knowledge and user claims, which
            // need no module flag.
            return true;
        }

        /// <summary>
        /// Looks the claim up in _simpleClaimToUserPermissions and asks the licensing interactor
        /// whether the user holds that one permission. A claim with no entry passes, so this step
        /// only narrows access for listed claims. The switch can add further conditions for the
        /// same claim, as BillingSummary shows.
        /// </summary>
        private bool DoesUserHavePermissionForClaim(AuthorizationClaim claim, string initiatingUserId)
        {
            if (!_simpleClaimToUserPermissions.TryGetValue(claim, out var neededPermission)) return true; // No permission, claim is valid
            // userId is null here when no user record was found. What the interactor returns for a
            // null id is decided outside this class.
            return _licenseInteractor.DoesUserHavePermission(initiatingUserId, neededPermission);
        }

        /// <summary>
        /// Looks up the single parameter a claim depends on and reads it as a boolean. Claims
        /// without an entry are treated as enabled, whoever asks.
        /// </summary>
        private bool IsFeatureEnabledForClaim(AuthorizationClaim claim)
        {
            if (!_simpleClaimToParameterMapping.TryGetValue(claim, out var parameter)) return true; // No parameter exists, claim is valid
            // The parameter is read again on each call. Nothing in this class remembers the value
            // between checks.
            return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(parameter);
        }

        /// <summary>
        /// Adds the agent condition for claims in _claimsRequiringAgentUser. It applies on top of
        /// any switch rule, not instead of it. So for AiIssueSummaryGenerate, a true administrator
        /// who is not an agent still fails here while the productivity model is off.
        /// </summary>
        private bool DoesUserMeetAgentRequirements(AuthorizationClaim claim, bool isAgent)
        {
            // If the claim does not require an agent, this check does not apply so return true.
            if (!_claimsRequiringAgentUser.Contains(claim)) return true;

            // isAgent comes from the loaded record and is false when no record was found.
            // IsUserAgent also returns true for every user when the productivity model is
            // licensed.
            return IsUserAgent(isAgent);
        }

        /// <summary>
        /// Full administrator: a system administrator, or a holder of AdminAll who does not also
        /// hold AdminReadOnly. Example: AdminAll plus AdminReadOnly gives false unless
        /// IsUserSysAdmin is true, while AdminAll alone gives true. Most create, update and copy
        /// claims in the switch require this.
        /// </summary>
        private bool IsTrueAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId)
                   || (_licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                       && !_licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly));
        }

        /// <summary>
        /// Broadest read level: any one of system administrator, AdminAll, AdminReadOnly or
        /// UserAdmin is enough. Here AdminReadOnly does not cancel AdminAll.
        /// IsReadonlySystemUserOrTrueAdmin has the same four checks in the same order, so the two
        /// always agree until one of them is edited.
        /// </summary>
        private bool IsSysTrueReadOnlyOrUserAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.UserAdmin);
        }

        /// <summary>
        /// True only for a user administrator who holds none of the broader roles. Example:
        /// UserAdmin plus AdminReadOnly gives false, and so does UserAdmin for a system
        /// administrator. The AsUserAdministrator claims use this, so broader administrators are
        /// refused those claims.
        /// </summary>
        private bool IsUserAdminAndNotSysTrueOrReadOnlyAdmin(string userId)
        {
            return _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.UserAdmin)
                   && !_licenseInteractor.IsUserSysAdmin(userId)
                   && !_licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                   && !_licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly);
        }

        /// <summary>
        /// Allows system administrators, AdminAll holders and user administrators. Unlike
        /// IsTrueAdmin, it does not refuse AdminAll holders who also have AdminReadOnly. Used only
        /// for UserCreate.
        /// </summary>
        private bool IsSysTrueOrUserAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.UserAdmin);
        }

        /// <summary>
        /// Thin wrapper over the licensing interactor. Every other role helper also accepts this
        /// role, except IsUserAdminAndNotSysTrueOrReadOnlyAdmin and UserIsReadonlyAdmin, which
        /// exclude it.
        /// </summary>
        private bool IsSysAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId);
        }

        /// <summary>
        /// Standard read level for administration lists and gets: system administrator, AdminAll or
        /// AdminReadOnly, each enough alone. It leaves out user administrators, which is its
        /// difference from IsSysTrueReadOnlyOrUserAdmin.
        /// </summary>
        private bool IsSysTrueOrReadOnlyAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly);
        }

        /// <summary>
        /// Used only for UserPermissionsView. Because it admits UserAdmin, a user administrator
        /// with no other role can view permissions.
        /// </summary>
        private bool IsReadonlySystemUserOrTrueAdmin(string userId)
        {
            return _licenseInteractor.IsUserSysAdmin(userId) ||
                   _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll) ||
                   _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly) ||
                   _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.UserAdmin);
        }

        /// <summary>
        /// Handles claims gated by two application parameters, both of which must be true. The
        /// &amp;&amp; stops at the first false, so the second parameter is read only when the first
        /// is on. Every other claim returns true.
        /// </summary>
        private bool ValidateCheckForMultipleFeaturesEnabled(AuthorizationClaim claim)
        {
            switch (claim)
            {
                // Combined features requirements
                case AuthorizationClaim.CustomFormAttachmentUpload:
                    // Custom form attachments need both features. The permission table also
                    // requires CustomFormDesign for this claim.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAttachments) &&
                           _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseCustomForms);
                case AuthorizationClaim.KnowledgeCategoryCreate:
                case AuthorizationClaim.KnowledgeCategoryUpdate:
                case AuthorizationClaim.KnowledgeCategoryMove:
                case AuthorizationClaim.KnowledgeCategoryDelete:
                    // Category changes need knowledge enabled and categories in use.
                    // KnowledgeCategoryDelete additionally goes through the delete setting in the
                    // combined-rule switch.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableKnowledge) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseKnowledgeCategories);
                case AuthorizationClaim.KnowledgeArticleAttachmentView:
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableKnowledge) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAttachments);
                case AuthorizationClaim.AssetAttachmentUpload:
                case AuthorizationClaim.AssetAttachmentUpdate:
                    // Asset attachment claims have no parameter-table entry, so this pair is their
                    // only feature check. The permission table adds AssetManagement for both.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableAssetManagement) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAttachments);
                case AuthorizationClaim.WebhookAttachmentView:
                case AuthorizationClaim.WebhookAttachmentUpload:
                    // Webhook attachment claims are also absent from the parameter table, so
                    // UseWebHook is read here for them.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseWebHook) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAttachments);
                case AuthorizationClaim.RelatedIssueTaskSettingsGet:
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseRelatedIssues) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseIssueTasks);
                case AuthorizationClaim.AssetIssueRelationshipView:
                    // AssetIssueRelationshipView has no parameter-table entry, so
                    // EnableAssetManagement is read here. The module flag is checked separately in
                    // AreFeaturesRequiredByClaimLicensed.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAssetIssueRelationships) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableAssetManagement);
                case AuthorizationClaim.SingleSignOnConfigurationUpdate:
                case AuthorizationClaim.SingleSignOnConfigurationGet:
                case AuthorizationClaim.SingleSignOnCertificateGet:
                case AuthorizationClaim.SingleSignOnTest:
                    // For SingleSignOnConfigurationUpdate, UseSamlAuthentication is read both here
                    // and in IsFeatureEnabledForClaim. The other three single sign-on claims are
                    // feature-gated by these two parameters only.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableSingleSignOn) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseSamlAuthentication);
                case AuthorizationClaim.AiIssueSummaryView:
                case AuthorizationClaim.AiIssueSummaryGenerate:
                case AuthorizationClaim.AiAssistantSettingsGet:
                    // All three AI claims need the assistant enabled and issue summaries in use,
                    // AiAssistantSettingsGet included.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableAiAssistant) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseAiIssueSummaries);
                case AuthorizationClaim.RelatedIssueTemplateView:
                    // Once both features are on, the CustomerIsViewerOfRelatedIssues rule in the
                    // combined-rule switch decides which users see templates.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseRelatedIssues) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseRelatedIssueTemplates);
                case AuthorizationClaim.ProjectTaskSearch:
                case AuthorizationClaim.ProjectTaskExport:
                    // ProjectTaskSearch and ProjectTaskExport appear in no table and no other
                    // switch. These two parameters and compliance are therefore their only
                    // conditions.
                    return _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.EnableProjects) && _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.UseProjectTasks);
                default:
                    // Default for every claim not listed above.
                    return true;
            }
        }

        /// <summary>
        /// Per-claim role rules that go beyond one permission, evaluated after the table check.
        /// Most cases read initiatingUser.Id or IsAgent directly and so need a loaded record. Only
        /// IssueCreate, CurrentUserSettingsGet, CurrentUserProfileGet and AnonymousAccess test for
        /// null, and unlisted claims fall through to true. existingOrganization is the initiating
        /// user's own primary organization, not a record that a request targets.
        /// </summary>
        private bool ValidateComplexCheckForUserPermission(AuthorizationClaim claim, UserInfoForClaimCheck initiatingUser, ExistingOrganization existingOrganization)
        {
            switch (claim)
            {
                // Authorized to create because the resource doesn't exist yet
                case AuthorizationClaim.IssueCreate:
                    // Requires only that a user record was loaded; no permission is consulted.
                    return initiatingUser != null;
                case AuthorizationClaim.AgentListsGet:
                    // Casts the stored authentication type to UserAuthenticationType and accepts
                    // only the Obverel value. The Agent permission from the table has already been
                    // required.
                    return (UserAuthenticationType)initiatingUser.AuthenticationType == UserAuthenticationType.Obverel;
                case AuthorizationClaim.CustomFormPublish:
                    // Publishing needs both the view and the design permission. CustomFormPreview
                    // repeats this rule, and CustomFormDelete adds the delete setting to it.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormView) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormDesign);
                case AuthorizationClaim.ServiceCatalogView:
                case AuthorizationClaim.ServiceCatalogItemView:
                    // These two claims have no permission-table entry, so this OR is their whole
                    // user rule: either the catalog administrator or the requester permission is
                    // enough.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator) || _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ServiceCatalogRequester);
                case AuthorizationClaim.ServiceCatalogItemDelete:
                    // The permission table has already required ServiceCatalogAdministrator for
                    // this claim, so only catalog administrators get this far. The delete setting
                    // then decides.
                    return DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.ServiceCatalogItemCategoryCreate:
                case AuthorizationClaim.ServiceCatalogItemCategoryUpdate:
                case AuthorizationClaim.ServiceCatalogItemCategoryDelete:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneeCreate:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneeDelete:
                case AuthorizationClaim.ServiceCatalogItemCategoryAssigneesView:
                    // Category and assignee management needs a true administrator. These claims
                    // are absent from the permission table, so ServiceCatalogAdministrator plays
                    // no part.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.IssueLinkView:
                    // Agents pass. Other users pass only while CustomerIsViewer is off. IssueLinks
                    // from the permission table and UseIssueLinks from the parameter table must
                    // also hold.
                    return IsUserAgent(initiatingUser.IsAgent) || !_parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.CustomerIsViewer);
                case AuthorizationClaim.CustomFormPreview:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormView) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormDesign);
                case AuthorizationClaim.CustomFormDelete:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormView) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormDesign) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.CustomFormRuleCreate:
                case AuthorizationClaim.CustomFormRuleUpdate:
                case AuthorizationClaim.CustomFormRuleGet:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormView) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormRules);
                case AuthorizationClaim.CustomFormRuleDelete:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormView) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.CustomFormRules) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.BillingSummary:
                    // The permission table has already required Billing, so this adds a second
                    // condition. Example: Billing plus TimeEntries gives true, while Billing alone
                    // gives false unless the user is a true administrator.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.Timesheets) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.IssueTaskManage) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.TimeEntries) ||
                           IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.BillingRateDelete:
                    // Billing from the permission table plus the delete setting. No administrator
                    // role is needed while SystemDeleteAbility is PermittedUsers.
                    return DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.KnowledgeArticleCreate:
                case AuthorizationClaim.KnowledgeArticleUpdate:
                case AuthorizationClaim.KnowledgeArticlePublish:
                case AuthorizationClaim.KnowledgeArticleRetire:
                case AuthorizationClaim.KnowledgeArticleRestore:
                case AuthorizationClaim.KnowledgeArticleVersionCreate:
                    // Authoring needs both KnowledgeBase and KnowledgeEdit. None of these claims
                    // is in the permission table, so this pair is the full user rule.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeBase) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit);
                case AuthorizationClaim.KnowledgeArticleDelete:
                case AuthorizationClaim.KnowledgeArticleVersionDelete:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeBase) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.KnowledgeCategoryDelete:
                    // Same rule as the article deletes. While the delete setting is anything but
                    // PermittedUsers, only a system administrator holding both knowledge
                    // permissions passes.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeBase) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                case AuthorizationClaim.KnowledgeCategoryCreate:
                case AuthorizationClaim.KnowledgeCategoryUpdate:
                case AuthorizationClaim.KnowledgeCategoryMove:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeBase) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit);
                case AuthorizationClaim.ReportRun:
                    // Needs Reports plus either ReportView or ReportRun. Example: Reports plus
                    // ReportView gives true, while ReportRun without Reports gives false.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.Reports) &&
                           (_licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ReportView) ||
                            _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ReportRun));
                case AuthorizationClaim.ReportSchedule:
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.Reports) &&
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ReportSchedule);
                case AuthorizationClaim.ReportDesignList:
                case AuthorizationClaim.ReportDesignGet:
                case AuthorizationClaim.ReportDesignCreate:
                case AuthorizationClaim.ReportDesignUpdate:
                case AuthorizationClaim.ReportDesignCopy:
                case AuthorizationClaim.ReportDesignPreview:
                case AuthorizationClaim.ReportDesignExport:
                    // All design claims share CanDesignReports. Only ReportDesignDelete, in the
                    // next case, adds the delete setting.
                    return CanDesignReports(initiatingUser.Id);
                case AuthorizationClaim.ReportDesignDelete:
                    return CanDesignReports(initiatingUser.Id) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);
                // System Settings
                case AuthorizationClaim.SystemSettingUpdate:
                    // Changing system settings is limited to system administrators. Reading them
                    // is open to the wider read level in the next case.
                    return IsSysAdmin(initiatingUser.Id);
                case AuthorizationClaim.SystemSettingGet:
                case AuthorizationClaim.SystemSettingAll:
                case AuthorizationClaim.SystemSettingHistory:
                case AuthorizationClaim.SecureStorageProviderGet:
                    // Reads of settings and of the secure storage provider: system administrator,
                    // AdminAll or AdminReadOnly.
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ApplicationLogView:
                case AuthorizationClaim.ApplicationLogClear:
                case AuthorizationClaim.ScheduledJobList:
                case AuthorizationClaim.ScheduledJobUpdate:
                case AuthorizationClaim.ScheduledJobRun:
                case AuthorizationClaim.CacheClear:
                case AuthorizationClaim.MaintenanceModeUpdate:
                case AuthorizationClaim.DatabaseMaintenanceRun:
                case AuthorizationClaim.EncryptionKeyRotate:
                case AuthorizationClaim.AuditLogPurge:
                case AuthorizationClaim.LicenseKeyUpdate:
                case AuthorizationClaim.SecureStorageProviderUpdate:
                case AuthorizationClaim.SecureStorageProviderTest:
                case AuthorizationClaim.ApiSettingsUpdate:
                    // Operational actions are reserved for system administrators, so a user with
                    // only AdminAll is refused. LicenseKeyUpdate is also exempt from the
                    // compliance gate, which lets a system administrator change the key while the
                    // install is out of compliance.
                    return IsSysAdmin(initiatingUser.Id);
                case AuthorizationClaim.SecureStorageProviderSysHealthModule:
                    // Allowed only to system administrators, and only when the license reports a
                    // deployment environment other than Cloud.
                    return IsSysAdmin(initiatingUser.Id) && _applicationLicense.DeploymentEnvironment != LicensingGlobals.DeploymentEnvironments.Cloud;
                case AuthorizationClaim.SystemSettingExport:
                case AuthorizationClaim.SlaList:
                    // SlaList needs the same read level as the settings reads, plus
                    // UseServiceLevelAgreements from the parameter table.
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);

                // Service Level Agreements
                case AuthorizationClaim.SlaCreate:
                case AuthorizationClaim.SlaUpdate:
                    // Create and update need a true administrator, while the list above accepts
                    // read-only administrators as well.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.SlaDelete:
                    // Uses the stricter delete helper. Under PermittedUsers a true administrator
                    // is needed; under any other value, only a system administrator passes.
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Departments
                case AuthorizationClaim.DepartmentList:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.DepartmentCreate:
                case AuthorizationClaim.DepartmentUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.DepartmentDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Locations
                case AuthorizationClaim.LocationList:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.LocationCreate:
                case AuthorizationClaim.LocationUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.LocationDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Priorities
                case AuthorizationClaim.PriorityList:
                case AuthorizationClaim.PriorityGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.PriorityCreate:
                case AuthorizationClaim.PriorityUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.PriorityDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Holidays
                case AuthorizationClaim.HolidayList:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.HolidayCreate:
                case AuthorizationClaim.HolidayUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.HolidayDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Problem types and statuses
                case AuthorizationClaim.ProblemTypeAll:
                case AuthorizationClaim.ProblemTypeGet:
                case AuthorizationClaim.ProblemTypePaged:
                case AuthorizationClaim.ProblemStatusAll:
                case AuthorizationClaim.ProblemStatusGet:
                case AuthorizationClaim.ProblemStatusPaged:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ProblemTypeCreate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.ProblemTypeDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Change templates
                case AuthorizationClaim.ChangeTemplateGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ChangeTemplateList:
                    // The read-level administrator roles or the ChangeManagement permission allow
                    // listing templates. ChangeTemplateGet above accepts only the administrator
                    // roles.
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id) || _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ChangeManagement);
                case AuthorizationClaim.ChangeTemplateCreate:
                case AuthorizationClaim.ChangeTemplateUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.ChangeTemplateDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Assets
                case AuthorizationClaim.AssetTypeAll:
                case AuthorizationClaim.AssetStatusAll:
                case AuthorizationClaim.AssetConditionAll:
                case AuthorizationClaim.AssetManufacturerAll:
                case AuthorizationClaim.AssetModelAll:
                case AuthorizationClaim.AssetVendorAll:
                case AuthorizationClaim.AssetContractAll:
                case AuthorizationClaim.AssetContractGet:
                case AuthorizationClaim.AssetSoftwareAll:
                case AuthorizationClaim.AssetLicenseAll:
                case AuthorizationClaim.AssetLeaseAll:
                case AuthorizationClaim.AssetWarrantyAll:
                case AuthorizationClaim.AssetAll:
                case AuthorizationClaim.AssetGet:
                case AuthorizationClaim.AssetHistoryAll:
                case AuthorizationClaim.AssetHistoryGet:
                case AuthorizationClaim.AssetPaged:
                case AuthorizationClaim.AssetOwnerHistoryAll:
                case AuthorizationClaim.AssetOwnerHistoryGet:
                case AuthorizationClaim.AssetLocationAll:
                case AuthorizationClaim.AssetDepreciationView:
                case AuthorizationClaim.AssetMaintenanceView:
                case AuthorizationClaim.AssetAuditView:
                    // Asset reads need AssetEdit or AssetManagement, and AssetViewDetail further
                    // down also accepts AssetView. These claims are not in the permission table,
                    // so this OR is their whole user rule.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetEdit) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetManagement);
                case AuthorizationClaim.AssetSettingsGet:
                    // Checks AdminAll directly rather than through IsTrueAdmin, so AdminReadOnly
                    // does not cancel it. IsUserSysAdmin alone is not enough without AdminAll or
                    // AssetManagement.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AdminAll) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetManagement);
                case AuthorizationClaim.AssetFieldConfigurationUpdate:
                    // Field configuration needs a true administrator; asset permissions alone are
                    // not enough.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.AssetTypeDelete:
                case AuthorizationClaim.AssetStatusDelete:
                case AuthorizationClaim.AssetConditionDelete:
                case AuthorizationClaim.AssetManufacturerDelete:
                case AuthorizationClaim.AssetModelDelete:
                case AuthorizationClaim.AssetVendorDelete:
                case AuthorizationClaim.AssetContractDelete:
                case AuthorizationClaim.AssetSoftwareDelete:
                case AuthorizationClaim.AssetLicenseDelete:
                case AuthorizationClaim.AssetLeaseDelete:
                case AuthorizationClaim.AssetWarrantyDelete:
                case AuthorizationClaim.AssetDelete:
                case AuthorizationClaim.AssetHistoryDelete:
                case AuthorizationClaim.AssetLocationDelete:
                    // Asset deletes need AssetManagement plus the delete setting.
                    // AssetStatusDelete also has an AssetManagement entry in the permission table,
                    // so that permission is asked for twice.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetManagement) &&
                           DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);

                // Webhooks
                case AuthorizationClaim.WebhookAttachmentUpload:
                    // Upload needs a true administrator, while viewing accepts read-level
                    // administrators. Both claims also need UseWebHook and UseAttachments.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.WebhookAttachmentView:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);

                case AuthorizationClaim.EmailTemplateReset:
                case AuthorizationClaim.EmailTemplateImport:
                    // Resetting and importing email templates is limited to system administrators,
                    // while create and update further down accept true administrators.
                    return IsSysAdmin(initiatingUser.Id);
                case AuthorizationClaim.SystemInformationView:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);

                case AuthorizationClaim.IssueTypeCreate:
                case AuthorizationClaim.IssueSubTypeCreate:
                case AuthorizationClaim.ActiveDirectoryServerSave:
                case AuthorizationClaim.ActiveDirectoryGroupSave:
                case AuthorizationClaim.ActiveDirectorySynchronizationCreate:
                case AuthorizationClaim.ActiveDirectoryUserUpdate:
                case AuthorizationClaim.WebhookCreate:
                case AuthorizationClaim.WebhookUpdate:
                case AuthorizationClaim.WebhookTest:
                case AuthorizationClaim.AssetRelationshipTypeCreate:
                case AuthorizationClaim.AssetRelationshipTypeUpdate:
                    // Create, update and test claims across several administration areas share the
                    // true administrator rule.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.IssueTypeAll:
                case AuthorizationClaim.IssueTypeGet:
                case AuthorizationClaim.IssueSubTypeAll:
                case AuthorizationClaim.IssueSubTypeGet:
                case AuthorizationClaim.IssueStatusAll:
                case AuthorizationClaim.IssueStatusGet:
                case AuthorizationClaim.ChangeSettingsGet:
                case AuthorizationClaim.PriorityPaged:
                case AuthorizationClaim.ActiveDirectoryServerAll:
                case AuthorizationClaim.ActiveDirectoryServerGet:
                case AuthorizationClaim.ActiveDirectoryServerTest:
                case AuthorizationClaim.ActiveDirectoryGroupAll:
                case AuthorizationClaim.ActiveDirectoryGroupGet:
                case AuthorizationClaim.ActiveDirectoryGroupSearch:
                case AuthorizationClaim.ActiveDirectoryMappingAll:
                case AuthorizationClaim.ActiveDirectoryMappingGet:
                case AuthorizationClaim.ActiveDirectoryMappingPaged:
                case AuthorizationClaim.ActiveDirectorySynchronizationRead:
                case AuthorizationClaim.ActiveDirectoryUserRead:
                case AuthorizationClaim.WebhookAll:
                case AuthorizationClaim.WebhookGet:
                case AuthorizationClaim.WebhookPaged:
                case AuthorizationClaim.WebhookEventAll:
                case AuthorizationClaim.WebhookEventGet:
                case AuthorizationClaim.WebhookLogAll:
                case AuthorizationClaim.WebhookLogGet:
                case AuthorizationClaim.WebhookEventTypeAll:
                case AuthorizationClaim.AssetRelationshipTypeAll:
                case AuthorizationClaim.ActiveDirectoryScheduleAll:
                case AuthorizationClaim.ActiveDirectoryScheduleGet:
                case AuthorizationClaim.ActiveDirectoryLogView:
                case AuthorizationClaim.AnnouncementAll:
                case AuthorizationClaim.AnnouncementGet:
                    // The matching read claims share the read-level rule, so AdminReadOnly holders
                    // can see these areas but not change them.
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.IssueTypeDelete:
                case AuthorizationClaim.IssueSubTypeDelete:
                case AuthorizationClaim.ActiveDirectoryServerDelete:
                case AuthorizationClaim.ActiveDirectoryGroupDelete:
                case AuthorizationClaim.ActiveDirectoryMappingDelete:
                case AuthorizationClaim.WebhookDelete:
                case AuthorizationClaim.WebhookEventDelete:
                case AuthorizationClaim.WebhookLogDelete:
                case AuthorizationClaim.AssetRelationshipTypeDelete:
                case AuthorizationClaim.ActiveDirectoryScheduleDelete:
                case AuthorizationClaim.AnnouncementDelete:
                case AuthorizationClaim.AnnouncementPurge:
                    // IsTrueAdmin && DoesUserMeetSystemDeleteRequirements gives the same result as
                    // the stricter delete helper, because a system administrator already passes
                    // IsTrueAdmin. Example: a true administrator who is not a system administrator
                    // passes only under PermittedUsers.
                    return IsTrueAdmin(initiatingUser.Id) && DoesUserMeetSystemDeleteRequirements(initiatingUser.Id);

                // Related issues
                case AuthorizationClaim.RelatedIssueTaskSettingsGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.RelatedIssueTypeAll:
                case AuthorizationClaim.RelatedIssueTypeGet:
                case AuthorizationClaim.RelatedIssueTypePaged:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);

                // Support Surveys
                case AuthorizationClaim.SupportSurveyAll:
                case AuthorizationClaim.SupportSurveyGet:
                case AuthorizationClaim.SupportSurveyPaged:
                case AuthorizationClaim.SupportSurveyResultsView:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.SupportSurveyCreate:
                case AuthorizationClaim.AnnouncementCreate:
                case AuthorizationClaim.AnnouncementUpdate:
                    // AnnouncementCreate and AnnouncementUpdate share this true administrator rule
                    // with SupportSurveyCreate.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.SupportSurveyDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Email templates
                case AuthorizationClaim.EmailTemplateAll:
                case AuthorizationClaim.EmailTemplateGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.EmailTemplateCreate:
                case AuthorizationClaim.EmailTemplateUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.EmailTemplateDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Mailboxes
                case AuthorizationClaim.MailboxAll:
                case AuthorizationClaim.MailboxGet:
                case AuthorizationClaim.MailboxPaged:
                case AuthorizationClaim.MailboxTestConnection:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.MailboxCreate:
                case AuthorizationClaim.MailboxAttachmentRuleUpdate:
                    // MailboxAttachmentRuleUpdate also needs UseAttachments from the parameter
                    // table.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.MailboxDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Notification rules
                case AuthorizationClaim.NotificationRuleAll:
                case AuthorizationClaim.NotificationRuleGet:
                case AuthorizationClaim.NotificationRulePaged:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.NotificationRuleCreate:
                case AuthorizationClaim.NotificationRuleUpdate:
                case AuthorizationClaim.NotificationRuleCopy:
                case AuthorizationClaim.NotificationRuleAttachmentUpdate:
                    // NotificationRuleAttachmentUpdate also needs UseAttachments from the
                    // parameter table.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.NotificationRuleDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Issue task templates and types
                case AuthorizationClaim.IssueTaskSettingsGet:
                case AuthorizationClaim.IssueTaskTemplateAll:
                case AuthorizationClaim.IssueTaskTemplateGet:
                case AuthorizationClaim.IssueTaskTypeAll:
                case AuthorizationClaim.IssueTaskTypeGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.IssueTaskTemplateCreate:
                case AuthorizationClaim.IssueTaskTypeCreate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.IssueTaskTemplateDelete:
                case AuthorizationClaim.IssueTaskTypeDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);
                case AuthorizationClaim.IssueTaskTemplateUpdate:
                    // Same three-way rule as CanUserUpdateIssueTasks, written inline: a true
                    // administrator, or a holder of IssueTaskEdit or IssueTaskManage.
                    return IsTrueAdmin(initiatingUser.Id) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.IssueTaskEdit) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.IssueTaskManage);

                // Purchasing
                case AuthorizationClaim.PurchaseOrderStatusAll:
                case AuthorizationClaim.PurchaseOrderStatusGet:
                case AuthorizationClaim.PurchaseOrderTypeAll:
                case AuthorizationClaim.PurchaseOrderTypeGet:
                case AuthorizationClaim.PurchaseVendorAll:
                case AuthorizationClaim.PurchaseVendorGet:
                case AuthorizationClaim.PurchaseVendorPaged:
                case AuthorizationClaim.PurchaseOrderSettingsGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.PurchaseOrderStatusCreate:
                case AuthorizationClaim.PurchaseOrderStatusUpdate:
                case AuthorizationClaim.PurchaseOrderTypeCreate:
                case AuthorizationClaim.PurchaseOrderTypeUpdate:
                case AuthorizationClaim.PurchaseVendorCreate:
                case AuthorizationClaim.PurchaseVendorUpdate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.PurchaseOrderStatusDelete:
                case AuthorizationClaim.PurchaseOrderTypeDelete:
                case AuthorizationClaim.PurchaseVendorDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Projects
                case AuthorizationClaim.ProjectReadOnlyView:
                    // Grants the read-only view only to pure read-only administrators. Example:
                    // AdminReadOnly alone gives true, but AdminReadOnly plus AdminAll gives false,
                    // and so does any system administrator. Full administrators therefore do not
                    // receive this claim.
                    return UserIsReadonlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ProjectAll:
                case AuthorizationClaim.ProjectGet:
                case AuthorizationClaim.ProjectPaged:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ProjectCreate:
                case AuthorizationClaim.ProjectUpdate:
                case AuthorizationClaim.ProjectCopy:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.ProjectDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Organizations
                case AuthorizationClaim.OrganizationReadOnlyView:
                    return UserIsReadonlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.OrganizationAll:
                case AuthorizationClaim.OrganizationPaged:
                case AuthorizationClaim.OrganizationHistoryView:
                case AuthorizationClaim.OrganizationTypeAll:
                case AuthorizationClaim.OrganizationTypeGet:
                case AuthorizationClaim.OrganizationTypePaged:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.OrganizationGet:
                    // When the user's primary organization was found and is not internal, access
                    // is granted without any role. When it is internal or missing, null == false
                    // evaluates to false and the read-level administrator check decides.
                    return existingOrganization?.IsInternal == false || IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.OrganizationCreate:
                case AuthorizationClaim.OrganizationUpdate:
                case AuthorizationClaim.OrganizationMerge:
                case AuthorizationClaim.OrganizationTypeCreate:
                case AuthorizationClaim.OrganizationTypeUpdate:
                    // Create, update, merge and organization-type changes need a true
                    // administrator. The parameter table adds UseOrganizations or
                    // UseOrganizationTypes for each.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.OrganizationDelete:
                case AuthorizationClaim.OrganizationTypeDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Permission Groups
                case AuthorizationClaim.PermissionGroupAll:
                case AuthorizationClaim.PermissionGroupGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.PermissionGroupCreate:
                case AuthorizationClaim.PermissionGroupUpdate:
                case AuthorizationClaim.PermissionGroupUserAdd:
                case AuthorizationClaim.PermissionGroupUserRemove:
                case AuthorizationClaim.PermissionGroupCopy:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.PermissionGroupReadOnlyView:
                    return UserIsReadonlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.PermissionGroupDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Field labels, branding and classifications
                case AuthorizationClaim.FieldLabelReadOnlyView:
                    return UserIsReadonlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.FieldLabelAll:
                case AuthorizationClaim.FieldLabelGet:
                case AuthorizationClaim.BrandingGet:
                case AuthorizationClaim.CauseAll:
                case AuthorizationClaim.ResolutionAll:
                case AuthorizationClaim.SeverityAll:
                case AuthorizationClaim.ImpactAll:
                case AuthorizationClaim.UrgencyAll:
                case AuthorizationClaim.ClassificationSettingsGet:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.FieldLabelUpdate:
                case AuthorizationClaim.FieldLabelReset:
                case AuthorizationClaim.BrandingLogoUpload:
                case AuthorizationClaim.CauseCreate:
                case AuthorizationClaim.CauseUpdate:
                case AuthorizationClaim.ResolutionCreate:
                case AuthorizationClaim.ResolutionUpdate:
                case AuthorizationClaim.SeverityCreate:
                case AuthorizationClaim.SeverityUpdate:
                case AuthorizationClaim.ImpactCreate:
                case AuthorizationClaim.ImpactUpdate:
                case AuthorizationClaim.UrgencyCreate:
                case AuthorizationClaim.UrgencyUpdate:
                case AuthorizationClaim.ClassificationSettingsUpdate:
                case AuthorizationClaim.ClassificationReorder:
                    // Changes to labels, branding and classification lists need a true
                    // administrator. BrandingLogoUpload also needs UseAttachments.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.FieldLabelDelete:
                case AuthorizationClaim.CauseDelete:
                case AuthorizationClaim.ResolutionDelete:
                case AuthorizationClaim.SeverityDelete:
                case AuthorizationClaim.ImpactDelete:
                case AuthorizationClaim.UrgencyDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                // Users, user groups, teams and roles
                case AuthorizationClaim.UserDelete:
                case AuthorizationClaim.UserGroupDelete:
                case AuthorizationClaim.UserTeamDelete:
                case AuthorizationClaim.UserRoleDelete:
                    // Deleting users and their groupings uses the stricter delete helper. Group,
                    // team and role deletes also need their own parameters.
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);
                case AuthorizationClaim.UserGet:
                case AuthorizationClaim.UserPaged:
                case AuthorizationClaim.UserSearch:
                case AuthorizationClaim.UserHistoryView:
                    // Single-user reads also admit user administrators, which the list claims in
                    // the next case do not.
                    return IsSysTrueReadOnlyOrUserAdmin(initiatingUser.Id);
                case AuthorizationClaim.UserAll:
                case AuthorizationClaim.UserGroupAll:
                case AuthorizationClaim.UserGroupGet:
                case AuthorizationClaim.UserTeamAll:
                case AuthorizationClaim.UserRoleAll:
                case AuthorizationClaim.UserSessionAll:
                    // Listing users and their groups, teams, roles and sessions excludes user
                    // administrators, unlike the single-user reads above.
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.UserPermissionsView:
                    // Admits the same four roles as the single-user reads above.
                    return IsReadonlySystemUserOrTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.UserCreate:
                    // AdminAll counts here even alongside AdminReadOnly, unlike the update claims
                    // in the next case, which use IsTrueAdmin.
                    return IsSysTrueOrUserAdmin(initiatingUser.Id);
                case AuthorizationClaim.UserUpdate:
                case AuthorizationClaim.UserPermissionsUpdate:
                case AuthorizationClaim.UserDeactivate:
                case AuthorizationClaim.UserReactivate:
                case AuthorizationClaim.UserPasswordReset:
                case AuthorizationClaim.UserUnlock:
                case AuthorizationClaim.UserAttachmentUpload:
                case AuthorizationClaim.UserGroupCreate:
                case AuthorizationClaim.UserGroupUpdate:
                case AuthorizationClaim.UserTeamCreate:
                case AuthorizationClaim.UserTeamUpdate:
                case AuthorizationClaim.UserRoleCreate:
                case AuthorizationClaim.UserRoleUpdate:
                    // Changing existing users and their groupings needs a true administrator. A
                    // user administrator reaches these operations only through the
                    // AsUserAdministrator claims below.
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.UserCreateAsUserAdministrator:
                case AuthorizationClaim.UserUpdateAsUserAdministrator:
                case AuthorizationClaim.UserDeleteAsUserAdministrator:
                case AuthorizationClaim.UserPermissionsUpdateAsUserAdministrator:
                    // Succeeds only for a user administrator with no broader role. True and system
                    // administrators get false here and are left with the ordinary user claims.
                    return IsUserAdminAndNotSysTrueOrReadOnlyAdmin(initiatingUser.Id);

                // Current user
                case AuthorizationClaim.CurrentUserSettingsGet:
                case AuthorizationClaim.CurrentUserProfileGet:
                    // These cases, like IssueCreate, need only a loaded user record.
                    return initiatingUser != null;
                case AuthorizationClaim.AnonymousAccess:
                    // The inverse case: it succeeds only when no user record was loaded for the
                    // id, and any found user is refused.
                    return initiatingUser == null;

                // Single sign-on and API keys
                case AuthorizationClaim.SingleSignOnConfigurationUpdate:
                case AuthorizationClaim.ApiKeyRevealSecret:
                    // Limited to system administrators. SingleSignOnConfigurationUpdate must also
                    // pass SingleSignOn from the permission table, UseSamlAuthentication from the
                    // parameter table and the two-parameter check.
                    return IsSysAdmin(initiatingUser.Id);
                case AuthorizationClaim.ApiKeyAll:
                    return IsSysTrueOrReadOnlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.ApiKeyCreate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.ApiKeyUpdate:
                case AuthorizationClaim.ApiKeyRegenerate:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.ApiKeyDelete:
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id);

                case AuthorizationClaim.AssetViewDetail:
                    // Accepts any one of the three asset permissions, the widest of the asset read
                    // rules.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetView) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetEdit) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AssetManagement);

                // AI assistant
                case AuthorizationClaim.AiIssueSummaryView:
                    // Read-only administrators may view summaries. Everyone else gets exactly the
                    // AiIssueSummaryGenerate rule through one recursive call. The agent list entry
                    // for AiIssueSummaryGenerate does not apply here, because
                    // DoesUserMeetAgentRequirements checks the claim passed in, not the one used
                    // in the recursion.
                    return UserIsReadonlyAdmin(initiatingUser.Id) || ValidateComplexCheckForUserPermission(AuthorizationClaim.AiIssueSummaryGenerate, initiatingUser, existingOrganization);
                case AuthorizationClaim.AiAssistantSettingsGet:
                    // Either role is enough. UserIsReadonlyAdmin excludes true administrators, who
                    // are already covered by the first check.
                    return IsTrueAdmin(initiatingUser.Id) || UserIsReadonlyAdmin(initiatingUser.Id);
                case AuthorizationClaim.AiIssueSummaryGenerate:
                    // Requires an agent with the AiAssistant permission, or a true administrator.
                    // This claim is also in _claimsRequiringAgentUser, so the agent condition is
                    // applied again afterwards. A true administrator who is not an agent is
                    // therefore refused while the productivity model is off.
                    return (IsUserAgent(initiatingUser.IsAgent) && _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AiAssistant)) || IsTrueAdmin(initiatingUser.Id);

                case AuthorizationClaim.LicenseComplianceView:
                    return IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.AgentTimerStart:
                    // An agent or a system administrator passes. UseAgentTimers has already been
                    // checked in the feature step.
                    return IsUserAgent(initiatingUser.IsAgent) || IsSysAdmin(initiatingUser.Id);
                case AuthorizationClaim.AttachmentDelete:
                    // Any one of three paths allows the delete: the stricter delete helper,
                    // AdvancedSearch, or IssueDelete. The two permission paths do not depend on
                    // the SystemDeleteAbility setting.
                    return DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(initiatingUser.Id) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AdvancedSearch) ||
                           _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.IssueDelete);

                // Data import
                case AuthorizationClaim.DataImportRun:
                case AuthorizationClaim.DataImportTemplateGet:
                case AuthorizationClaim.DataImportHistoryView:
                case AuthorizationClaim.DataImportValidate:
                    // System administrators or holders of AdminAll. AdminReadOnly does not cancel
                    // AdminAll here, because IsTrueAdmin is not used.
                    return IsSysAdmin(initiatingUser.Id) || _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.AdminAll);

                case AuthorizationClaim.RelatedIssueTemplateView:
                    // Agents pass. Other users pass only while CustomerIsViewerOfRelatedIssues is
                    // off, after both related-issue parameters have been checked in the feature
                    // step.
                    return IsUserAgent(initiatingUser.IsAgent) || !_parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter.CustomerIsViewerOfRelatedIssues);

                // Knowledge visibility by organization
                case AuthorizationClaim.KnowledgeEditForExternalOrganization:
                    // The four knowledge claims split users by KnowledgeEdit, true administrator
                    // status and the organization's IsInternal flag. This one allows an editor in
                    // a non-internal organization, or any true administrator. IsInternal is read
                    // only for KnowledgeEdit holders, so a null organization throws only for them.
                    // A true administrator without KnowledgeEdit reaches IsTrueAdmin without
                    // reading the organization.
                    return (_licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && !existingOrganization.IsInternal) || IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.KnowledgeEditForInternalOrganization:
                    // Allows editors in an internal organization who are not true administrators.
                    // Example: such an editor gets true here and false for
                    // KnowledgeEditForExternalOrganization. A true administrator who edits in an
                    // internal organization gets the reverse.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && existingOrganization.IsInternal && !IsTrueAdmin(initiatingUser.Id);
                case AuthorizationClaim.KnowledgeViewForInternalOrganization:
                    // Allows users with neither KnowledgeEdit nor true administrator rights whose
                    // organization is internal. IsInternal is read only after both negations pass.
                    return !_licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && !IsTrueAdmin(initiatingUser.Id) && existingOrganization.IsInternal;
                case AuthorizationClaim.KnowledgeViewForExternalOrganization:
                    // The non-internal counterpart of the previous case. A user with neither right
                    // matches exactly one of the two view claims once the organization is loaded.
                    return !_licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.KnowledgeEdit) && !IsTrueAdmin(initiatingUser.Id) && !existingOrganization.IsInternal;

                case AuthorizationClaim.IncomingEmailGet:
                case AuthorizationClaim.IncomingEmailUpdate:
                    // Requires the EmailConfiguration permission or a system administrator;
                    // AdminAll alone is not enough.
                    return _licenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.EmailConfiguration) ||
                           IsSysAdmin(initiatingUser.Id);

                // Issue Tasks
                case AuthorizationClaim.IssueTaskUpdate:
                    // Both issue task claims go through dedicated helpers and also need
                    // UseIssueTasks from the parameter table.
                    return CanUserUpdateIssueTasks(initiatingUser.Id);
                case AuthorizationClaim.IssueTaskDelete:
                    return CanUserDeleteIssueTasks(initiatingUser.Id);
            }

            // Claims without a case need no combined rule and pass this step.
            return true;
        }

        /// <summary>
        /// Report design needs both the general Reports permission and ReportDesign.
        /// </summary>
        private bool CanDesignReports(string userId)
        {
            return _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.Reports) && _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.ReportDesign);
        }

        /// <summary>
        /// Delete rule driven by the SystemDeleteAbility parameter. Example: when the parameter
        /// reads PermittedUsers, this returns true for any user and leaves the decision to the
        /// claim's other checks. For any other value, only a system administrator passes.
        /// </summary>
        private bool DoesUserMeetSystemDeleteRequirements(string userId)
        {
            // Compared with == against the exact text, so any value that differs even in case
            // counts as not PermittedUsers.
            var deleteAllowedForPermittedUsers = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.SystemDeleteAbility) == "PermittedUsers";
            return deleteAllowedForPermittedUsers || _licenseInteractor.IsUserSysAdmin(userId);
        }

        /// <summary>
        /// Stricter delete rule. Under PermittedUsers the user must also be a true administrator;
        /// otherwise only a system administrator passes. A system administrator passes under either
        /// setting, because IsTrueAdmin includes IsUserSysAdmin.
        /// </summary>
        private bool DoesUserMeetSystemDeleteRequirementsWithPermittedUsersRequiringNonReadonlyAdministrator(string userId)
        {
            // The && skips IsTrueAdmin when the setting is not PermittedUsers, so its role calls
            // run only under that setting.
            var deleteAllowedForPermittedUser = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.SystemDeleteAbility) == "PermittedUsers" && IsTrueAdmin(userId);
            return deleteAllowedForPermittedUser || _licenseInteractor.IsUserSysAdmin(userId);
        }

        /// <summary>
        /// A true administrator, or a holder of IssueTaskEdit or IssueTaskManage, may update issue
        /// tasks.
        /// </summary>
        private bool CanUserUpdateIssueTasks(string userId)
        {
            return IsTrueAdmin(userId)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.IssueTaskEdit)
                   || _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.IssueTaskManage);
        }

        /// <summary>
        /// Under PermittedUsers, anyone who may update issue tasks may also delete them. Under any
        /// other value, only a system administrator may.
        /// </summary>
        private bool CanUserDeleteIssueTasks(string userId)
        {
            var deleteAllowedForPermittedUser = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.SystemDeleteAbility) == "PermittedUsers" && CanUserUpdateIssueTasks(userId);
            return deleteAllowedForPermittedUser || IsSysAdmin(userId);
        }

        /// <summary>
        /// Identifies a read-only administrator without full rights: the user holds AdminReadOnly
        /// but neither AdminAll nor system administrator.
        /// </summary>
        private bool UserIsReadonlyAdmin(string userId)
        {
            return !_licenseInteractor.IsUserSysAdmin(userId)
                   && !_licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminAll)
                   && _licenseInteractor.DoesUserHavePermission(userId, LicensingPermissions.UserPermissions.AdminReadOnly);
        }

        /// <summary>
        /// When the license's productivity-model flag is set, every user counts as an agent.
        /// Agent-gated claims and the agent branches of the switch are then open to all users.
        /// </summary>
        private bool IsUserAgent(bool isAgent)
        {
            return isAgent || _applicationLicense.IsProductivityModelEnabled;
        }

        /// <summary>
        /// Maps claims to the single licensing permission each needs. Listed claims are still
        /// evaluated by the switch as well, so an entry adds a condition rather than replacing one.
        /// The initializer calls Add for each pair, so a duplicated claim throws when the static
        /// fields are initialized, leaving the type unusable. Each claim must therefore appear
        /// once.
        /// </summary>
        private static readonly Dictionary<AuthorizationClaim, LicensingPermissions.UserPermissions> _simpleClaimToUserPermissions =
            new Dictionary<AuthorizationClaim, LicensingPermissions.UserPermissions>
            {
                { AuthorizationClaim.AgentListsGet, LicensingPermissions.UserPermissions.Agent },
                { AuthorizationClaim.DashboardView, LicensingPermissions.UserPermissions.Dashboard },
                { AuthorizationClaim.CalendarView, LicensingPermissions.UserPermissions.Calendar },
                { AuthorizationClaim.IssueSearch, LicensingPermissions.UserPermissions.SearchIssues },
                { AuthorizationClaim.NoteSearch, LicensingPermissions.UserPermissions.Notes },
                { AuthorizationClaim.AdvancedSearch, LicensingPermissions.UserPermissions.AdvancedSearch },
                { AuthorizationClaim.IssueLinkView, LicensingPermissions.UserPermissions.IssueLinks },
                { AuthorizationClaim.IssueBulkUpdate, LicensingPermissions.UserPermissions.BulkUpdate },
                { AuthorizationClaim.IssueDelete, LicensingPermissions.UserPermissions.IssueDelete },
                { AuthorizationClaim.CustomFormCreate, LicensingPermissions.UserPermissions.CustomFormDesign },
                { AuthorizationClaim.BillingView, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.CustomFormAll, LicensingPermissions.UserPermissions.CustomFormView },
                { AuthorizationClaim.CustomFormGet, LicensingPermissions.UserPermissions.CustomFormView },
                { AuthorizationClaim.CustomFormPaged, LicensingPermissions.UserPermissions.CustomFormView },
                { AuthorizationClaim.CustomFormUpdate, LicensingPermissions.UserPermissions.CustomFormDesign },
                { AuthorizationClaim.CustomFormCopy, LicensingPermissions.UserPermissions.CustomFormDesign },
                { AuthorizationClaim.CustomFormAttachmentUpload, LicensingPermissions.UserPermissions.CustomFormDesign },
                { AuthorizationClaim.CustomFormSubmissionList, LicensingPermissions.UserPermissions.CustomFormView },
                { AuthorizationClaim.BillingRateList, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingRateGet, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingSummary, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingRateCreate, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingRateUpdate, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingRateCopy, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.BillingRateDelete, LicensingPermissions.UserPermissions.Billing },
                { AuthorizationClaim.KnowledgeArticleAll, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.KnowledgeArticleGet, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.KnowledgeArticleSearch, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.KnowledgeArticleRelated, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.KnowledgeArticleAttachmentView, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.KnowledgeArticlePaged, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.AssetTypeCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetTypeUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetStatusCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetStatusUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetStatusDelete, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetConditionCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetConditionUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetManufacturerCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetManufacturerUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetModelCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetModelUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetVendorCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetVendorUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetContractCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetContractUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetSoftwareCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetSoftwareUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLicenseCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLicenseUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLeaseCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLeaseUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetWarrantyCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetWarrantyUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetNoteCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetNoteUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetAttachmentUpload, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetHistoryCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetHistoryUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetAssign, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetAttachmentUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetRetire, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetTransfer, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetBulkUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLocationCreate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetLocationUpdate, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.AssetImport, LicensingPermissions.UserPermissions.AssetManagement },
                { AuthorizationClaim.SupportSurveyPublicRetrieve, LicensingPermissions.UserPermissions.SupportSurvey },
                { AuthorizationClaim.SupportSurveyPublicAccessToken, LicensingPermissions.UserPermissions.SupportSurvey },
                { AuthorizationClaim.SupportSurveyPublicClose, LicensingPermissions.UserPermissions.SupportSurvey },
                { AuthorizationClaim.SupportSurveyEditPage, LicensingPermissions.UserPermissions.SupportSurvey },
                { AuthorizationClaim.ServiceCatalogCreate, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogEdit, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogDelete, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogItemCreate, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogItemEdit, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogItemRequesterCreate, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogItemRequesterDelete, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.ServiceCatalogItemDelete, LicensingPermissions.UserPermissions.ServiceCatalogAdministrator },
                { AuthorizationClaim.SystemAdministrationView, LicensingPermissions.UserPermissions.AdminAll },
                { AuthorizationClaim.IssueReportRun, LicensingPermissions.UserPermissions.ReportRun },
                { AuthorizationClaim.IssueLinkCreate, LicensingPermissions.UserPermissions.IssueLinks },
                { AuthorizationClaim.SingleSignOnConfigurationGet, LicensingPermissions.UserPermissions.SingleSignOn },
                { AuthorizationClaim.SingleSignOnCertificateGet, LicensingPermissions.UserPermissions.SingleSignOn },
                { AuthorizationClaim.SingleSignOnTest, LicensingPermissions.UserPermissions.SingleSignOn },
                { AuthorizationClaim.SingleSignOnConfigurationUpdate, LicensingPermissions.UserPermissions.SingleSignOn },
                { AuthorizationClaim.AttachmentUpload, LicensingPermissions.UserPermissions.Attachments },
                { AuthorizationClaim.AttachmentView, LicensingPermissions.UserPermissions.Attachments },
                { AuthorizationClaim.AttachmentList, LicensingPermissions.UserPermissions.Attachments },
                { AuthorizationClaim.AttachmentDownload, LicensingPermissions.UserPermissions.Attachments },
                { AuthorizationClaim.AuditLogExport, LicensingPermissions.UserPermissions.AuditLog },
                { AuthorizationClaim.ChangeExport, LicensingPermissions.UserPermissions.ChangeManagement },
                { AuthorizationClaim.TimesheetExport, LicensingPermissions.UserPermissions.Timesheets },
                { AuthorizationClaim.AdvancedSearchExportByDepartment, LicensingPermissions.UserPermissions.AdvancedSearch },
                { AuthorizationClaim.ScheduledIssueExport, LicensingPermissions.UserPermissions.ScheduledIssues },
                { AuthorizationClaim.ScheduledIssueExportSaved, LicensingPermissions.UserPermissions.ScheduledIssues },
                { AuthorizationClaim.ContractExport, LicensingPermissions.UserPermissions.Contracts },
                { AuthorizationClaim.NoteExport, LicensingPermissions.UserPermissions.Notes },
                { AuthorizationClaim.AssetExport, LicensingPermissions.UserPermissions.AssetView },
                { AuthorizationClaim.SolutionExport, LicensingPermissions.UserPermissions.Solutions },
                { AuthorizationClaim.PurchaseOrderExport, LicensingPermissions.UserPermissions.PurchaseOrders },
                { AuthorizationClaim.TimeEntryExport, LicensingPermissions.UserPermissions.TimeEntries },
                { AuthorizationClaim.AdvancedSearchExport, LicensingPermissions.UserPermissions.AdvancedSearch },
                { AuthorizationClaim.InventoryExport, LicensingPermissions.UserPermissions.Inventory },
                { AuthorizationClaim.ChangeSearch, LicensingPermissions.UserPermissions.ChangeManagement },
                { AuthorizationClaim.ContractSearch, LicensingPermissions.UserPermissions.Contracts },
                { AuthorizationClaim.AdvancedSearchByDepartment, LicensingPermissions.UserPermissions.AdvancedSearch },
                { AuthorizationClaim.IssueSearchSaved, LicensingPermissions.UserPermissions.SearchIssues },
                { AuthorizationClaim.NoteSearchSaved, LicensingPermissions.UserPermissions.Notes },
                { AuthorizationClaim.TimesheetSearch, LicensingPermissions.UserPermissions.Timesheets },
                { AuthorizationClaim.TimeEntrySearch, LicensingPermissions.UserPermissions.TimeEntries },
                { AuthorizationClaim.AdvancedSearchSaved, LicensingPermissions.UserPermissions.AdvancedSearch },
                { AuthorizationClaim.SolutionSearch, LicensingPermissions.UserPermissions.Solutions },
                { AuthorizationClaim.KnowledgeSearch, LicensingPermissions.UserPermissions.KnowledgeBase },
                { AuthorizationClaim.IssueTaskBulkAssign, LicensingPermissions.UserPermissions.IssueTaskManage },
                { AuthorizationClaim.InventorySearch, LicensingPermissions.UserPermissions.Inventory },
                { AuthorizationClaim.AssetSearch, LicensingPermissions.UserPermissions.AssetView },
                { AuthorizationClaim.PurchaseOrderSearch, LicensingPermissions.UserPermissions.PurchaseOrders },
                { AuthorizationClaim.IssueTaskView, LicensingPermissions.UserPermissions.IssueTaskView }
            };

        /// <summary>
        /// Maps claims to the parameter read by IsFeatureEnabledForClaim. Each listed claim is
        /// refused while its boolean parameter is off, regardless of who asks. The same rule
        /// applies as for the permission table: each claim may appear only once. Several claims can
        /// share a parameter, as UseAttachments shows.
        /// </summary>
        private static readonly Dictionary<AuthorizationClaim, ApplicationParameter> _simpleClaimToParameterMapping = new Dictionary<AuthorizationClaim, ApplicationParameter>
        {
            { AuthorizationClaim.AgentListsGet, ApplicationParameter.AuthenticationMode},
            { AuthorizationClaim.CustomFormPublish, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.ServiceCatalogItemView, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogView, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemRequestNonAuthenticated, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.AttachmentSearch, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.NoteSearch, ApplicationParameter.UseNoteSearch },
            { AuthorizationClaim.CustomFormCreate, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.BillingView, ApplicationParameter.UseBilling },
            { AuthorizationClaim.IssueLinkView, ApplicationParameter.UseIssueLinks },
            { AuthorizationClaim.IssueAssetRelationshipView, ApplicationParameter.UseAssetRelationships },
            { AuthorizationClaim.IssueSubscriptionView, ApplicationParameter.UseIssueSubscriptions },
            { AuthorizationClaim.IssueSubscriptionCreate, ApplicationParameter.UseIssueSubscriptions },
            { AuthorizationClaim.IssueSubscriptionSelfSubscribe, ApplicationParameter.UseIssueSubscriptions },
            { AuthorizationClaim.IssueSubscriptionDelete, ApplicationParameter.UseIssueSubscriptions },
            { AuthorizationClaim.CustomFormAll, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormGet, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormPreview, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormDelete, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormPaged, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormUpdate, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormCopy, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormSubmissionList, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormRuleCreate, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormRuleUpdate, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormRuleGet, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.CustomFormRuleDelete, ApplicationParameter.UseCustomForms },
            { AuthorizationClaim.BillingRateList, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingRateGet, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingSummary, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingRateCreate, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingRateUpdate, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingRateCopy, ApplicationParameter.UseBilling },
            { AuthorizationClaim.BillingRateDelete, ApplicationParameter.UseBilling },
            { AuthorizationClaim.KnowledgeArticleAll, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleGet, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticlePaged, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleCreate, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleSearch, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleRelated, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticlePublish, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleUpdate, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleDelete, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleRetire, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleRestore, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleVersionCreate, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeArticleVersionDelete, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.AuditLogPurge, ApplicationParameter.UseAuditLogRetention },
            { AuthorizationClaim.ApiSettingsUpdate, ApplicationParameter.EnableApi },
            { AuthorizationClaim.SlaList, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.SlaCreate, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.SlaUpdate, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.SlaDelete, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.DepartmentList, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.DepartmentCreate, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.DepartmentUpdate, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.DepartmentDelete, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.AdvancedSearchExportByDepartment, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.LocationList, ApplicationParameter.UseLocations },
            { AuthorizationClaim.LocationCreate, ApplicationParameter.UseLocations },
            { AuthorizationClaim.LocationUpdate, ApplicationParameter.UseLocations },
            { AuthorizationClaim.LocationDelete, ApplicationParameter.UseLocations },
            { AuthorizationClaim.HolidayList, ApplicationParameter.UseHolidayCalendar },
            { AuthorizationClaim.HolidayCreate, ApplicationParameter.UseHolidayCalendar },
            { AuthorizationClaim.HolidayUpdate, ApplicationParameter.UseHolidayCalendar },
            { AuthorizationClaim.HolidayDelete, ApplicationParameter.UseHolidayCalendar },
            { AuthorizationClaim.ChangeTemplateList, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.ChangeTemplateGet, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.ChangeTemplateCreate, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.ChangeTemplateUpdate, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.ChangeTemplateDelete, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.ProblemTypeAll, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemTypePaged, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemStatusAll, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemTypeGet, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemTypeCreate, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemStatusGet, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemStatusPaged, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ProblemTypeDelete, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.ServiceCatalogCreate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogEdit, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogDelete, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCreate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemEdit, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemDelete, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryCreate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryUpdate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryDelete, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryAssigneeCreate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryAssigneeDelete, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemCategoryAssigneesView, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemRequesterCreate, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.ServiceCatalogItemRequesterDelete, ApplicationParameter.EnableServiceCatalog },
            { AuthorizationClaim.AssetTypeAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetTypeCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetTypeUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetTypeDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetStatusAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetStatusCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetStatusUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetStatusDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetConditionAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetConditionCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetConditionUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetConditionDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetManufacturerAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetManufacturerCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetManufacturerUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetManufacturerDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetModelAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetModelCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetModelUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetModelDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetVendorAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetVendorCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetVendorUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetVendorDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetContractAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetContractGet, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetContractCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetContractUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetContractDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetSoftwareAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetSoftwareCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetSoftwareUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetSoftwareDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLicenseAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLicenseCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLicenseUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLicenseDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLeaseAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLeaseCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLeaseUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLeaseDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetWarrantyCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetWarrantyUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetWarrantyAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetNoteCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetNoteUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetWarrantyDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetGet, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetHistoryAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetHistoryGet, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetHistoryCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetHistoryUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetHistoryDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetAssign, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetRetire, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetTransfer, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetPaged, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetOwnerHistoryAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetOwnerHistoryGet, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetBulkUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetFieldConfigurationUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLocationAll, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLocationCreate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLocationUpdate, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetLocationDelete, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetDepreciationView, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetMaintenanceView, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetAuditView, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetSettingsGet, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AssetImport, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.ChangeSettingsGet, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.RelatedIssueTypeAll, ApplicationParameter.UseRelatedIssues },
            { AuthorizationClaim.RelatedIssueTypeGet, ApplicationParameter.UseRelatedIssues },
            { AuthorizationClaim.RelatedIssueTypePaged, ApplicationParameter.UseRelatedIssues },
            { AuthorizationClaim.ActiveDirectoryServerAll, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryServerGet, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryServerTest, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryServerDelete, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryServerSave, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryGroupAll, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryGroupGet, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryGroupSearch, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryGroupDelete, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryGroupSave, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryScheduleAll, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryScheduleGet, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryLogView, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryScheduleDelete, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryMappingAll, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryMappingGet, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryMappingPaged, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryMappingDelete, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectorySynchronizationRead, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectorySynchronizationCreate, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryUserRead, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.ActiveDirectoryUserUpdate, ApplicationParameter.EnableActiveDirectory },
            { AuthorizationClaim.WebhookAll, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookCreate, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookGet, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookDelete, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookPaged, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookEventAll, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookUpdate, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookEventGet, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookEventDelete, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookLogAll, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookTest, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookLogGet, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookLogDelete, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.WebhookEventTypeAll, ApplicationParameter.UseWebHook },
            { AuthorizationClaim.AssetRelationshipTypeAll, ApplicationParameter.UseAssetRelationships },
            { AuthorizationClaim.AssetRelationshipTypeCreate, ApplicationParameter.UseAssetRelationships },
            { AuthorizationClaim.SupportSurveyEditPage, ApplicationParameter.UseSupportSurveys },
            { AuthorizationClaim.SupportSurveyPublicAccessToken, ApplicationParameter.UseSupportSurveys },
            { AuthorizationClaim.SupportSurveyPublicClose, ApplicationParameter.UseSupportSurveys },
            { AuthorizationClaim.SupportSurveyPublicRetrieve, ApplicationParameter.UseSupportSurveys },
            { AuthorizationClaim.PurchaseOrderStatusAll, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderStatusCreate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderStatusUpdate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderStatusDelete, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderStatusGet, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderTypeAll, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderTypeCreate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderTypeUpdate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderTypeGet, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderTypeDelete, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorAll, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorGet, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorPaged, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorCreate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorUpdate, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderSettingsGet, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseVendorDelete, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.ProjectAll, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.ProjectCreate, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.ProjectUpdate, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.ProjectPaged, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.ProjectDelete, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.ProjectCopy, ApplicationParameter.EnableProjects },
            { AuthorizationClaim.OrganizationAll, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationGet, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationSearch, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationCreate, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationUpdate, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationReadOnlyView, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationMerge, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationHistoryView, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationDelete, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.OrganizationTypeAll, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.OrganizationTypePaged, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.OrganizationTypeUpdate, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.OrganizationTypeCreate, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.OrganizationTypeGet, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.OrganizationTypeDelete, ApplicationParameter.UseOrganizationTypes },
            { AuthorizationClaim.BrandingLogoUpload, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.CauseAll, ApplicationParameter.UseCauses },
            { AuthorizationClaim.CauseCreate, ApplicationParameter.UseCauses },
            { AuthorizationClaim.CauseUpdate, ApplicationParameter.UseCauses },
            { AuthorizationClaim.CauseDelete, ApplicationParameter.UseCauses },
            { AuthorizationClaim.ResolutionAll, ApplicationParameter.UseResolutions },
            { AuthorizationClaim.ResolutionCreate, ApplicationParameter.UseResolutions },
            { AuthorizationClaim.ResolutionUpdate, ApplicationParameter.UseResolutions },
            { AuthorizationClaim.ResolutionDelete, ApplicationParameter.UseResolutions },
            { AuthorizationClaim.SeverityAll, ApplicationParameter.UseSeverities },
            { AuthorizationClaim.SeverityCreate, ApplicationParameter.UseSeverities },
            { AuthorizationClaim.SeverityUpdate, ApplicationParameter.UseSeverities },
            { AuthorizationClaim.SeverityDelete, ApplicationParameter.UseSeverities },
            { AuthorizationClaim.ImpactAll, ApplicationParameter.UseImpacts },
            { AuthorizationClaim.ImpactCreate, ApplicationParameter.UseImpacts },
            { AuthorizationClaim.ImpactUpdate, ApplicationParameter.UseImpacts },
            { AuthorizationClaim.ImpactDelete, ApplicationParameter.UseImpacts },
            { AuthorizationClaim.UrgencyAll, ApplicationParameter.UseUrgencies },
            { AuthorizationClaim.UrgencyCreate, ApplicationParameter.UseUrgencies },
            { AuthorizationClaim.UrgencyUpdate, ApplicationParameter.UseUrgencies },
            { AuthorizationClaim.UrgencyDelete, ApplicationParameter.UseUrgencies },
            { AuthorizationClaim.UserAttachmentUpload, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.UserGroupGet, ApplicationParameter.UseUserGroups },
            { AuthorizationClaim.UserGroupCreate, ApplicationParameter.UseUserGroups },
            { AuthorizationClaim.UserGroupUpdate, ApplicationParameter.UseUserGroups },
            { AuthorizationClaim.UserGroupDelete, ApplicationParameter.UseUserGroups },
            { AuthorizationClaim.UserTeamAll, ApplicationParameter.UseTeams },
            { AuthorizationClaim.UserTeamCreate, ApplicationParameter.UseTeams },
            { AuthorizationClaim.UserTeamUpdate, ApplicationParameter.UseTeams },
            { AuthorizationClaim.UserTeamDelete, ApplicationParameter.UseTeams },
            { AuthorizationClaim.UserRoleAll, ApplicationParameter.UseRoles },
            { AuthorizationClaim.UserRoleCreate, ApplicationParameter.UseRoles },
            { AuthorizationClaim.UserRoleUpdate, ApplicationParameter.UseRoles },
            { AuthorizationClaim.UserRoleDelete, ApplicationParameter.UseRoles },
            { AuthorizationClaim.SingleSignOnConfigurationUpdate, ApplicationParameter.UseSamlAuthentication },
            { AuthorizationClaim.IssueTaskSettingsGet, ApplicationParameter.UseIssueTasks },
            { AuthorizationClaim.ApiDocumentationView, ApplicationParameter.EnableApi },
            { AuthorizationClaim.AgentTimerStart, ApplicationParameter.UseAgentTimers },
            { AuthorizationClaim.AssetViewDetail, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.AttachmentUpload, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.AttachmentDelete, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.MailboxAttachmentRuleUpdate, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.NotificationRuleAttachmentUpdate, ApplicationParameter.UseAttachments },
            { AuthorizationClaim.ScheduledIssueSearch, ApplicationParameter.UseScheduledIssues },
            { AuthorizationClaim.ChangeExport, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.LocationExport, ApplicationParameter.UseLocations },
            { AuthorizationClaim.ContactExport, ApplicationParameter.UseContacts },
            { AuthorizationClaim.VendorExport, ApplicationParameter.UseVendors },
            { AuthorizationClaim.ScheduledIssueExport, ApplicationParameter.UseScheduledIssues },
            { AuthorizationClaim.ScheduledIssueExportSaved, ApplicationParameter.UseScheduledIssues },
            { AuthorizationClaim.OrganizationExport, ApplicationParameter.UseOrganizations },
            { AuthorizationClaim.AssetExport, ApplicationParameter.EnableAssetManagement },
            { AuthorizationClaim.UserDefinedList1Export, ApplicationParameter.UseUserDefinedList1 },
            { AuthorizationClaim.UserDefinedList2Export, ApplicationParameter.UseUserDefinedList2 },
            { AuthorizationClaim.UserDefinedList3Export, ApplicationParameter.UseUserDefinedList3 },
            { AuthorizationClaim.UserDefinedList4Export, ApplicationParameter.UseUserDefinedList4 },
            { AuthorizationClaim.PurchaseOrderExport, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.KnowledgeEditForExternalOrganization, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeEditForInternalOrganization, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeViewForInternalOrganization, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.KnowledgeViewForExternalOrganization, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.SlaExport, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.IssueTaskSearch, ApplicationParameter.UseIssueTasks },
            { AuthorizationClaim.HolidaySearch, ApplicationParameter.UseHolidayCalendar },
            { AuthorizationClaim.ChangeSearch, ApplicationParameter.UseChangeManagement },
            { AuthorizationClaim.AdvancedSearchByDepartment, ApplicationParameter.UseDepartments },
            { AuthorizationClaim.SlaSearch, ApplicationParameter.UseServiceLevelAgreements },
            { AuthorizationClaim.LocationSearch, ApplicationParameter.UseLocations },
            { AuthorizationClaim.ContactSearch, ApplicationParameter.UseContacts },
            { AuthorizationClaim.VendorSearch, ApplicationParameter.UseVendors },
            { AuthorizationClaim.UserDefinedList1Search, ApplicationParameter.UseUserDefinedList1 },
            { AuthorizationClaim.UserDefinedList2Search, ApplicationParameter.UseUserDefinedList2 },
            { AuthorizationClaim.UserDefinedList3Search, ApplicationParameter.UseUserDefinedList3 },
            { AuthorizationClaim.UserDefinedList4Search, ApplicationParameter.UseUserDefinedList4 },
            { AuthorizationClaim.KnowledgeSearch, ApplicationParameter.EnableKnowledge },
            { AuthorizationClaim.ProblemSearch, ApplicationParameter.UseProblemManagement },
            { AuthorizationClaim.PurchaseOrderSearchSaved, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseRequestSearch, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.PurchaseOrderSearch, ApplicationParameter.UsePurchasing },
            { AuthorizationClaim.IssueTaskUpdate, ApplicationParameter.UseIssueTasks },
            { AuthorizationClaim.IssueTaskDelete, ApplicationParameter.UseIssueTasks },
            { AuthorizationClaim.IssueTaskView, ApplicationParameter.UseIssueTasks },
        };

        /// <summary>
        /// Claims that additionally require IsUserAgent, checked with a linear Contains. AgentHome
        /// is also exempt from the compliance gate.
        /// </summary>
        private static readonly IList<AuthorizationClaim> _claimsRequiringAgentUser = new List<AuthorizationClaim>
        {
            AuthorizationClaim.IssueAssetRelationshipView,
            AuthorizationClaim.IssueSubscriptionCreate,
            AuthorizationClaim.IssueSubscriptionView,
            AuthorizationClaim.IssueSubscriptionDelete,
            AuthorizationClaim.AgentHome,
            AuthorizationClaim.AiIssueSummaryGenerate,
            AuthorizationClaim.AgentQueueView,
        };

        /// <summary>
        /// Fetches the compliance details and reads IsOutOfCompliance. Only
        /// IsUserAuthorizedToEnableFeature calls this directly; the other paths go through the
        /// claim filter below.
        /// </summary>
        private async Task<bool> IsLicenseOutOfCompliance()
        {
            var results = await _licenseComplianceDetailsInteractor.GetComplianceDetails();
            // A null result counts as compliant through ?? false. The ?. covers only results, so
            // Data itself is dereferenced without a check.
            return results?.Data.IsOutOfCompliance ?? false;
        }

        /// <summary>
        /// Claim-aware compliance gate used by Authorize, AreFeaturesRequiredByClaimEnabled and
        /// DoesUserHavePermissionsRequiredByClaim.
        /// </summary>
        private async Task<bool> IsLicenseOutOfComplianceForClaim(AuthorizationClaim claim)
        {
            // Four claims bypass the gate: LicenseKeyUpdate, AgentHome, LicenseComplianceView and
            // CurrentUserProfileGet. This keeps them reachable while the install is out of
            // compliance. The list is built anew on every call.
            if (!new List<AuthorizationClaim> { AuthorizationClaim.LicenseKeyUpdate, AuthorizationClaim.AgentHome, AuthorizationClaim.LicenseComplianceView, AuthorizationClaim.CurrentUserProfileGet }.Contains(claim))
            {
                return await IsLicenseOutOfCompliance();
            }

            // Exempt claims report as compliant without fetching any details.
            return false;
        }
    }
}
