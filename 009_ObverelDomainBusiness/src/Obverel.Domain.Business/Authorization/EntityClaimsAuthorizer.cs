/*
 * Decides whether a user, or an unauthenticated access ID, may exercise an EntityClaim on one
 * entity identified by a string ID. Both public entry points first refuse every claim except
 * GetProfile while the license is out of compliance. Issue, issue attachment, quick note and quick
 * note attachment requests are then handed to one of four entity-specific authorizers. For other
 * entity types, Authorize loads the target entity in a first switch on EntityType, storing it in
 * locals. A second switch on EntityClaim then judges those locals against sysadmin status,
 * per-user permissions, ownership, sharing or organization membership, and any claim it does not
 * list is granted.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.KnowledgeBase.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Models.QuickPick;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Billing.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.DataAccess.Repository.SavedSearch.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.SavedSearch;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.Visibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.Business.Authorization
{
    /// <summary>
    /// Holds no per-call state; every decision is built from the injected repositories and
    /// interactors, so one instance can serve many Authorize calls as long as those dependencies
    /// allow it.
    /// </summary>
    public class EntityClaimsAuthorizer : IEntityClaimsAuthorizer
    {
        private readonly IIssueRepository _issueRepository;
        private readonly IApplicationParameterInteractor _parameterRepository;
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly IIssueAuthorization _issueAuthorization;
        private readonly IOrganizationAuthorization _organizationAuthorization;
        private readonly IBillingRepository _billingRepository;
        private readonly IUserRepository _userRepository;
        private readonly IUserInteractor _userInteractor;
        private readonly IUserIdsFactory _userIdsFactory;
        private readonly IApplicationLicense _applicationLicense;
        private readonly IKnowledgeBaseInteractor _knowledgeBaseInteractor;
        private readonly IUserDefinedFieldsRepository _userUserDefinedFieldsRepository;
        private readonly IQuickNoteRepository _quickNoteRepository;
        private readonly IQuickNoteAttachmentRepository _quickNoteAttachmentRepository;
        private readonly IQuickNoteShareRepository _quickNoteShareRepository;
        private readonly ICachedLicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;
        private readonly ISavedSearchRepository  _savedSearchRepository;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IQuickPickRepository _quickPickRepository;
        private readonly IRecurringIssueRepository _recurringIssueRepository;
        /// <summary>
        /// These four fields share the IEntitySpecificClaimsAuthorizer type but are filled from
        /// four distinct constructor interfaces, so dependency injection can supply a separate
        /// implementation for each entity type.
        /// </summary>
        private readonly IEntitySpecificClaimsAuthorizer _quickNoteEntitySpecificClaimsAuthorizer;
        private readonly IEntitySpecificClaimsAuthorizer _quickNoteAttachmentEntitySpecificClaimsAuthorizer;
        private readonly IEntitySpecificClaimsAuthorizer _issueEntitySpecificClaimsAuthorizer;
        private readonly IEntitySpecificClaimsAuthorizer _issueAttachmentEntitySpecificClaimsAuthorizer;
        private readonly ILocationsRepository _locationsRepository;
        private readonly IIssueVisibility _issueVisibility;
        private readonly IContextUserInteractor _contextUserInteractor;
        private readonly IAssetRepository _assetRepository;
        // ReSharper disable once TooManyDependencies
        // This class doesn't have that many dependencies. Plus, they will be resolved at runtime by dependency injection. Does it really matter that they are many?
        public EntityClaimsAuthorizer(IIssueRepository issueRepository, IApplicationParameterInteractor parameterRepository,
                                      IApplicationLicenseInteractor applicationLicenseInteractor, IIssueAuthorization issueAuthorization,
                                      IBillingRepository billingRepository, IUserRepository userRepository, IUserInteractor userInteractor,
                                      IUserIdsFactory userIdsFactory, IApplicationLicense applicationLicense,
                                      IOrganizationAuthorization organizationAuthorization, IKnowledgeBaseInteractor knowledgeBaseInteractor,
                                      IUserDefinedFieldsRepository userUserDefinedFieldsRepository, IQuickNoteRepository quickNoteRepository,
                                      IQuickNoteShareRepository quickNoteShareRepository,
                                      ICachedLicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor,
                                      IQuickNoteAttachmentRepository quickNoteAttachmentRepository,
                                      ISavedSearchRepository savedSearchRepository,
                                      IOrganizationRepository organizationRepository,
                                      IQuickPickRepository quickPickRepository,
                                      IRecurringIssueRepository recurringIssueRepository,
                                      IQuickNoteEntitySpecificClaimsAuthorizer quickNoteEntitySpecificClaimsAuthorizer,
                                      IQuickNoteAttachmentEntitySpecificClaimsAuthorizer quickNoteAttachmentEntitySpecificClaimsAuthorizer,
                                      IIssueEntitySpecificClaimsAuthorizer issueEntitySpecificClaimsAuthorizer,
                                      IIssueAttachmentEntitySpecificClaimsAuthorizer issueAttachmentEntitySpecificClaimsAuthorizer,
                                      ILocationsRepository locationsRepository,
                                      IIssueVisibility issueVisibility,
                                      IContextUserInteractor contextUserInteractor,
                                      IAssetRepository assetRepository)
        {
            // Every dependency is stored as given; only userInteractor is checked, and a null one
            // makes construction throw ArgumentNullException.
            _issueRepository = issueRepository;
            _parameterRepository = parameterRepository;
            _applicationLicenseInteractor = applicationLicenseInteractor;
            _issueAuthorization = issueAuthorization;
            _billingRepository = billingRepository;
            _userRepository = userRepository;
            _userInteractor = userInteractor ?? throw new ArgumentNullException(nameof(userInteractor));
            _userIdsFactory = userIdsFactory;
            _applicationLicense = applicationLicense;
            _organizationAuthorization = organizationAuthorization;
            _knowledgeBaseInteractor = knowledgeBaseInteractor;
            _userUserDefinedFieldsRepository = userUserDefinedFieldsRepository;
            _quickNoteRepository = quickNoteRepository;
            _quickNoteShareRepository = quickNoteShareRepository;
            _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
            _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
            _savedSearchRepository = savedSearchRepository;
            _organizationRepository = organizationRepository;
            _quickPickRepository = quickPickRepository;
            _recurringIssueRepository = recurringIssueRepository;
            _quickNoteEntitySpecificClaimsAuthorizer = quickNoteEntitySpecificClaimsAuthorizer;
            _quickNoteAttachmentEntitySpecificClaimsAuthorizer = quickNoteAttachmentEntitySpecificClaimsAuthorizer;
            _issueEntitySpecificClaimsAuthorizer = issueEntitySpecificClaimsAuthorizer;
            _issueAttachmentEntitySpecificClaimsAuthorizer = issueAttachmentEntitySpecificClaimsAuthorizer;
            _locationsRepository = locationsRepository;
            _issueVisibility = issueVisibility;
            _contextUserInteractor = contextUserInteractor;
            _assetRepository = assetRepository;
        }

        /// <summary>
        /// Names the entity types whose claims are resolved wholly by a dedicated authorizer. A
        /// type added here must also get a branch in both Resolve methods below, or its requests
        /// will come back false.
        /// </summary>
        private bool IsEntityTypeHandledByEntitySpecificClaimsAuthorizer(EntityType entityType)
        {
            return entityType switch
            {
                EntityType.Issue or EntityType.IssueAttachment or EntityType.QuickNote or EntityType.QuickNoteAttachment => true,
                _ => false
            };
        }

        /// <summary>
        /// Routes an authenticated request to the authorizer matching the entity type and returns
        /// that authorizer's answer unchanged.
        /// </summary>
        private async Task<bool> ResolveClaimUsingEntitySpecificClaimsAuthorizer(EntityType entityType, EntityClaim claim, string entityId, IUserIds initiatingUser)
        {
            if (entityType == EntityType.Issue)
            {
                return await _issueEntitySpecificClaimsAuthorizer.Authorize(claim, entityId, initiatingUser);
            }

            if (entityType == EntityType.IssueAttachment)
            {
                return await _issueAttachmentEntitySpecificClaimsAuthorizer.Authorize(claim, entityId, initiatingUser);
            }

            if (entityType == EntityType.QuickNote)
            {
                return await _quickNoteEntitySpecificClaimsAuthorizer.Authorize(claim, entityId, initiatingUser);
            }

            if (entityType == EntityType.QuickNoteAttachment)
            {
                return await _quickNoteAttachmentEntitySpecificClaimsAuthorizer.Authorize(claim, entityId, initiatingUser);
            }
            // Reached only for a type outside the four branches above; such a request is denied
            // rather than allowed.
            return false;
        }
        /// <summary>
        /// Mirrors the authenticated router but calls AuthorizeUnauthenticated, passing the access
        /// GUID in place of a user.
        /// </summary>
        private async Task<bool> ResolveUnauthenticatedClaimUsingEntitySpecificClaimsAuthorizer(EntityType entityType, EntityClaim claim, string entityId, Guid unauthenticatedAccessId)
        {
            if (entityType == EntityType.Issue)
            {
                return await _issueEntitySpecificClaimsAuthorizer.AuthorizeUnauthenticated(claim, entityId, unauthenticatedAccessId);
            }

            if (entityType == EntityType.IssueAttachment)
            {
                return await _issueAttachmentEntitySpecificClaimsAuthorizer.AuthorizeUnauthenticated(claim, entityId, unauthenticatedAccessId);
            }

            if (entityType == EntityType.QuickNote)
            {
                return await _quickNoteEntitySpecificClaimsAuthorizer.AuthorizeUnauthenticated(claim, entityId, unauthenticatedAccessId);
            }

            if (entityType == EntityType.QuickNoteAttachment)
            {
                return await _quickNoteAttachmentEntitySpecificClaimsAuthorizer.AuthorizeUnauthenticated(claim, entityId, unauthenticatedAccessId);
            }
            return false;
        }

        /// <summary>
        /// Serves callers with no signed-in user. Only the four entity-specific types can ever be
        /// granted; any other type is denied, because the claim-by-claim rules in Authorize all
        /// need a user ID.
        /// </summary>
        public async Task<bool> AuthorizeUnauthenticated(EntityType entityType, EntityClaim claim, string entityId, Guid unauthenticatedAccessId)
        {
            if (await IsLicenseOutOfComplianceForClaim(claim))
            {
                return false;
            }
            // The license check runs first, so an out-of-compliance license denies everything
            // except GetProfile before any entity is looked up.
            if (IsEntityTypeHandledByEntitySpecificClaimsAuthorizer(entityType))
            {
                return await ResolveUnauthenticatedClaimUsingEntitySpecificClaimsAuthorizer(entityType, claim, entityId, unauthenticatedAccessId);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves a claim in three stages: the license compliance check, delegation for the four
        /// entity-specific types, and then the two switches. The first switch parses entityId and
        /// loads whichever target the entity type needs. The second switch decides on the claim
        /// using those targets. Non-numeric IDs make int.Parse throw FormatException for most
        /// entity types, and that exception leaves this method without being caught.
        /// </summary>
        public async Task<bool> Authorize(EntityType entityType, EntityClaim claim, string entityId, IUserIds initiatingUser)
        {
            if (await IsLicenseOutOfComplianceForClaim(claim))
            {
                return false;
            }

            // Returning here means claims on issues, issue attachments, quick notes and quick note
            // attachments never reach the claim switch below.
            if (IsEntityTypeHandledByEntitySpecificClaimsAuthorizer(entityType))
            {
                return await ResolveClaimUsingEntitySpecificClaimsAuthorizer(entityType, claim, entityId, initiatingUser);
            }

            // These will be initialized if necessary by calls to the respective repositories
            IUserIds targetUser = null;
            // The acting user is the initiating user here. The helpers still receive both IDs as
            // separate arguments.
            IUserIds actingUser = initiatingUser;
            QuickNoteExisting targetQuickNote = null;
            QuickNoteShareExisting targetQuickNoteShare = null;
            PrivateableQueriedAttachment targetQuickNoteAttachment = null;
            ViewSavedSearch targetSavedSearch = null;
            QuickPick targetIssueTemplate = null;
            RecurringIssue targetScheduledIssue = null;
            Models.User.User targetSavedSearchUser = null;
            UserDetails initiatingUserDetails = null;

            // Pull out the IDs of the entity to be acted on by the claim
            switch (entityType)
            {
                // The issue for the note is fetched, but the result is not stored in any local. No
                // claim below reads an issue.
                case EntityType.Issue_Note:
                    {
                        var parsedId = int.Parse(entityId);
                        await _issueRepository.GetIssueForNote(parsedId);
                        break;
                    }

                // The user ID is used as a string here, while UserNbr below parses an integer
                // number. Both cases produce the same IUserIds shape for the user claims.
                case EntityType.User:
                    {
                        targetUser = _userIdsFactory.Create(entityId);
                        break;
                    }

                case EntityType.UserNbr:
                    {
                        var parsedId = int.Parse(entityId);
                        targetUser = _userIdsFactory.Create(parsedId);
                        break;
                    }
                // The when guard means only ViewOrganizationInformation is answered here, directly
                // by the organization authorization. Any other claim on an Organization falls to
                // the default case, which parses the ID and calls GetIssue.
                case EntityType.Organization when claim == EntityClaim.ViewOrganizationInformation:
                    {
                        var organizationId = int.Parse(entityId);
                        return await _organizationAuthorization.CanViewOrganization(organizationId, initiatingUser.Id);
                    }
                // Only the archive claim is answered here, using the Data flag of the interactor's
                // response. Any other claim on an article falls to the default case.
                case EntityType.KnowledgeBaseArticle when claim == EntityClaim.ArchiveKnowledgeBaseArticle:
                {
                    var articleId = int.Parse(entityId);
                    var response = await _knowledgeBaseInteractor.CanArticleBeArchived(articleId, initiatingUser.Id);
                    return response.Data;
                }
                case EntityType.QuickNoteAttachment:
                    {
                        // Get the attachment
                        var quickNoteId = int.Parse(entityId);
                        // The parsed ID is used both as the attachment Id in this filter and as
                        // the quick note Id in the search that follows.
                        var attachments = await _quickNoteAttachmentRepository.Search(new QuickNoteAttachmentFilter { Id = quickNoteId });
                        // For the quick note search, IsMineOrSharedWithMe gets an Equals
                        // BooleanFilter in two cases: a sysadmin asking for GetQuickNote, or any
                        // user with ManageUsers whatever the claim. In every other case the filter
                        // stays null. SingleOrDefault throws if more than one quick note comes
                        // back.
                        targetQuickNoteAttachment = attachments.FirstOrDefault();

                        // Get the attachment's quick note
                        targetQuickNote = (await _quickNoteRepository.Search(new QuickNoteFilter {
                                Id = quickNoteId,
                                IsMineOrSharedWithMe = claim switch {
                                    EntityClaim.GetQuickNote when _applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) => new BooleanFilter {
                                        Type = BooleanMatchType.Equals
                                    },
                                    _ when _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers) => new BooleanFilter {
                                        Type = BooleanMatchType.Equals
                                    },
                                    _ => null
                                }
                            }, 
                            initiatingUser.Id
                        )).Items.SingleOrDefault();

                        break;
                    }

                // Loads only shares of type User. An ID that belongs to a group share yields null,
                // and the delete check later denies it.
                case EntityType.QuickNoteUserShare:
                    {
                        // Get the share
                        var quickNoteShareId = int.Parse(entityId);
                        targetQuickNoteShare = await _quickNoteShareRepository.GetByIdAndShareType(quickNoteShareId, QuickNoteShareEntityType.User);

                        // Without a share there is no quick note ID to follow, so both targets
                        // stay null.
                        if (targetQuickNoteShare is null)
                        {
                            break;
                        }

                        // Get the share's quick note
                        targetQuickNote = await _quickNoteRepository.GetById(targetQuickNoteShare.QuickNoteId, initiatingUser.Id);
                        break;
                    }

                // This is the group-share twin of the case above and follows the same null
                // handling, asking for share type Group.
                case EntityType.QuickNoteGroupShare:
                    {
                        // Get the share
                        var quickNoteShareId = int.Parse(entityId);
                        targetQuickNoteShare = await _quickNoteShareRepository.GetByIdAndShareType(quickNoteShareId, QuickNoteShareEntityType.Group);

                        if (targetQuickNoteShare is null)
                        {
                            break;
                        }

                        // Get the share's quick note
                        targetQuickNote = await _quickNoteRepository.GetById(targetQuickNoteShare.QuickNoteId, initiatingUser.Id);
                        break;
                    }

                // The owner of the saved search is loaded as well, because the view check compares
                // that owner's primary organization with the acting user's.
                case EntityType.SavedSearch:
                {
                    var savedSearchId = int.Parse(entityId);
                    targetSavedSearch = await _savedSearchRepository.GetById(savedSearchId);
                    
                    // A missing saved search leaves the owner null too, and the view check then
                    // returns false.
                    if (targetSavedSearch is null) break;
                    
                    targetSavedSearchUser = await _userRepository.GetById(targetSavedSearch.UserId);
                    break;
                }
                // A template that is not found leaves targetIssueTemplate null, which
                // DeleteIssueTemplate treats as a denial.
                case EntityType.IssueTemplate:
                {
                    var templateId = int.Parse(entityId);
                    targetIssueTemplate = await _quickPickRepository.GetById(templateId);
                    break;
                }
                // A scheduled issue that is not found stays null, which DeleteScheduledIssue
                // treats as a denial.
                case EntityType.ScheduledIssue:
                {
                    var scheduledIssueId = int.Parse(entityId);
                    targetScheduledIssue = await _recurringIssueRepository.GetById(scheduledIssueId);
                    break;
                }
                // Loads the initiating user's department details only for GetFormDetails. With any
                // other claim, RequirementForms falls to the default case instead.
                case EntityType.RequirementForms when claim == EntityClaim.GetFormDetails:
                {
                    initiatingUserDetails = (await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id)).UserDetails;
                    break;
                }
                // Any entity type not listed above, and any guarded case whose claim did not
                // match, lands here. The ID is parsed as an issue number and the issue fetched,
                // with the result discarded.
                default:
                    {
                        var id = int.Parse(entityId);
                        await _issueRepository.GetIssue(id);
                        break;
                    }
            }

            // Find out what type of claim we're authorizing and resolve accordingly
            switch (claim)
            {
                // A target user counts as unset when the user ID is null or the numeric Iid is 0,
                // for example a User request carrying no resolvable ID. Otherwise, a sysadmin or a
                // holder of ManageUsers is allowed outright, and everyone else is judged by
                // CanUserManageOtherUser.
                case EntityClaim.EditUser:
                    {
                        // The target user was never set
                        if (targetUser?.Id == null || targetUser.Iid == 0)
                            return false;

                        // Resolve by SysAdmins and Users who specifically have User/ManageUsers permission
                        if (_applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                            _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers))
                        {
                            return true;
                        }

                        // Otherwise, use the application license method for the rest
                        return _applicationLicense.CanUserManageOtherUser(actingUser.Id, targetUser.Id);
                    }

                // Follows the EditUser rule, except that holding ViewOtherUsersInformation also
                // grants the claim before the license method is consulted.
                case EntityClaim.DeleteUser:
                {
                    // The target user was never set
                    if (targetUser?.Id == null || targetUser.Iid == 0)
                        return false;

                    // Resolve by SysAdmins and Users who specifically have User/ManageUsers permission
                    if (_applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                        _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ViewOtherUsersInformation) ||
                        _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers))
                    {
                        return true;
                    }

                    // Otherwise, use the application license method for the rest
                    return _applicationLicense.CanUserManageOtherUser(actingUser.Id, targetUser.Id);
                }

                // targetUser is set only for User and UserNbr entity types. Any other type passes
                // null, and the helper denies the claim.
                case EntityClaim.ManageApiTokensUser:
                    {
                        // Resolve by SysAdmins and Api Token management permission
                        return await UserCanManageApiTokensOfSelectedUser(initiatingUser.Id, targetUser?.Id, actingUser?.Id);
                    }

                // The helper grants this only for users who authenticate through Obverel itself,
                // then applies the same admin and license rules as EditUser.
                case EntityClaim.ChangeUserPassword:
                    {
                        return await UserCanChangePasswordOfSelectedUser(initiatingUser.Id, targetUser?.Id, actingUser?.Id);
                    }

                // Permission depends on the target user's primary organization, not on the target
                // user record.
                case EntityClaim.CloneUser:
                    {
                        return await UserCanCloneSelectedUser(initiatingUser.Id, targetUser?.Id, actingUser?.Id);
                    }

                // The target must exist, and the caller must be a sysadmin or hold ManageUsers or
                // ViewOtherUsersInformation.
                case EntityClaim.GetDistributionList:
                    {
                        return await UserCanViewDistributionList(initiatingUser.Id, targetUser?.Id);
                    }
                // GetProfile is the one claim exempt from the license compliance check, so this
                // path still works on a non-compliant license.
                case EntityClaim.GetProfile:
                    {
                        return UserCanViewProfileOfSelectedUser(initiatingUser.Id, targetUser?.Id, actingUser?.Id);
                    }

                // Both the share and its quick note must have been loaded, which happens only for
                // the QuickNoteUserShare and QuickNoteGroupShare entity types.
                case EntityClaim.DeleteQuickNoteShare:
                    {
                        return CanUserDeleteQuickNoteShare(initiatingUser.Id, targetQuickNoteShare, targetQuickNote);
                    }

                // Denied when no attachment was loaded. Otherwise the decision becomes an
                // EditQuickNote check on the owning quick note, made through a recursive Authorize
                // call.
                case EntityClaim.DeleteQuickNoteAttachment:
                {
                    return await CanUserDeleteQuickNoteAttachment(initiatingUser, targetQuickNoteAttachment);
                }

                // A non-numeric ID becomes field 0. If no field 0 is found, the field is treated
                // as not private and the claim is granted.
                case EntityClaim.ViewUserDefinedFieldInformation:
                {
                    return await UserCanViewUserDefinedField(int.TryParse(entityId, out var fieldId) ? fieldId : 0, initiatingUser.Id);
                }

                // Works like the delete path, but asks for GetQuickNote on the owning quick note
                // rather than EditQuickNote.
                case EntityClaim.ViewQuickNoteAttachment:
                {
                    return await CanUserViewQuickNoteAttachment(initiatingUser, targetQuickNoteAttachment);
                }

                // These three claims need no entity-level check beyond the lookup above. Breaking
                // out of the switch reaches the final return true.
                case EntityClaim.SearchIssuesAdvanced:
                case EntityClaim.SearchIssuesAdvancedForUserId:
                case EntityClaim.SearchIssuesAdvancedMultipleUsers:
                    {
                        // No specific claim for a Manager to search for only issues
                        break;
                    }
                
                // Grants the claim to the owner, to a sysadmin, to a holder of ManageUsers, or,
                // for shared searches only, to users whose primary organization matches the
                // owner's or is not internal.
                case EntityClaim.ViewSavedSearch:
                    return await CanActingUserViewTargetSavedSearch(targetSavedSearch, targetSavedSearchUser, actingUser.Id);
                
                // The template must exist, and only sysadmins or holders of ManageUsers may delete
                // it. Ownership is not considered.
                case EntityClaim.DeleteIssueTemplate:
                {
                    if (targetIssueTemplate is null)
                        return false;
                    return _applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                           _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers);
                }
                
                // Uses the same rule as template deletion: the scheduled issue must exist, and the
                // caller must be a sysadmin or hold ManageUsers.
                case EntityClaim.DeleteScheduledIssue:
                {
                    if (targetScheduledIssue is null)
                        return false;
                    return _applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                           _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers);
                }
                
                // A non-numeric ID denies the claim at once. For a valid ID, ManageUsers grants it
                // without a repository call, because the || short-circuits before CanViewLocation
                // is awaited.
                case EntityClaim.ViewLocation:
                {
                    var parsedId = int.TryParse(entityId, out var locationId) && (_applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers) ||  await _locationsRepository.CanViewLocation(locationId, initiatingUser.Id));

                    return parsedId;
                }

                // The department ID comes from entityId, while initiatingUserDetails was loaded
                // earlier only when the entity type was RequirementForms.
                case EntityClaim.GetFormDetails:
                {
                    var parsedDepartmentId = int.TryParse(entityId, out var departmentId);
                    
                    // Because && binds tighter than ||, the claim is granted to a true admin, to
                    // any user outside an internal department, or to an internal user whose
                    // DepartmentId equals the parsed ID. For an internal user in department 5,
                    // entityId "5" is granted and "7" is refused.
                    return parsedDepartmentId && initiatingUserDetails is not null && (_applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUser.Id).IsTrueAdmin || !initiatingUserDetails.IsInInternalDepartment || initiatingUserDetails.IsInInternalDepartment && initiatingUserDetails.DepartmentId.Equals(departmentId));
                }
                
                // A non-numeric ID searches for asset 0, and the outcome then depends on whether
                // such an asset is visible.
                case EntityClaim.GetAssetCatalogOption:
                {
                    var parsedAssetId = int.TryParse(entityId, out var assetIid);

                    return await UserCanSeeAsset(parsedAssetId ? assetIid : 0, initiatingUser);
                }
                
                // Every claim not listed above is granted once the entity lookup has succeeded
                // without throwing.
                default:
                    {
                        return true;
                    }
            }

            // Reached only through the break in the search claims, so those claims are granted.
            return true;
        }

        /// <summary>
        /// Every input must be non-null; if the search or its owner was not found, or there is no
        /// acting user ID, the claim is denied.
        /// </summary>
        private async Task<bool> CanActingUserViewTargetSavedSearch(ViewSavedSearch targetSavedSearch, Models.User.User targetSavedSearchUser, string actingUserId)
        {
            if (targetSavedSearch is not null && targetSavedSearchUser is not null && actingUserId is not null)
            {
                // Owner IDs are compared ignoring case, so the same ID in a different casing still
                // counts as the owner.
                if (targetSavedSearch.UserId.Equals(actingUserId, StringComparison.InvariantCultureIgnoreCase))
                    return true;
                
                if (_applicationLicenseInteractor.IsUserSysAdmin(actingUserId) ||
                    _applicationLicenseInteractor.DoesUserHavePermission(actingUserId, UserPermissions.ManageUsers))
                    return true;

                // The acting user's primary organization is looked up only after the owner and
                // admin checks fail, so the lookup happens only when sharing has to decide.
                var userInOrganization = await _organizationRepository.GetPrimaryForUser(new UserFilter { UserId = StringFilter.MatchAny(actingUserId) });
                
                // An unshared search, or an acting user with no primary organization, falls
                // through to a denial.
                if (targetSavedSearch.IsShared && userInOrganization is not null)
                {
                    if (targetSavedSearchUser.PrimaryOrganization.Id == userInOrganization.Id)
                        return true;

                    // A shared search is visible to any user whose primary organization is not
                    // internal, even when it differs from the owner's organization.
                    if (userInOrganization?.IsInternal == false)
                        return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Denies when either object is missing. Otherwise it grants the claim to a sysadmin, a
        /// holder of ManageUsers, the user who made the share, or the quick note's owner.
        /// </summary>
        private bool CanUserDeleteQuickNoteShare(string initiatingUserId, QuickNoteShareExisting targetQuickNoteShare, QuickNoteExisting targetQuickNote)
        {
            if (targetQuickNoteShare is null || targetQuickNote is null)
            {
                return false;
            }

            if (_applicationLicenseInteractor.IsUserSysAdmin(initiatingUserId) ||
                _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ManageUsers))
            {
                return true;
            }

            // SharedBy and OwnerId are compared ignoring case. initiatingUserId must not be null
            // here, because the comparison is called on it.
            if (initiatingUserId.Equals(targetQuickNoteShare.SharedBy, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (initiatingUserId.Equals(targetQuickNote.OwnerId, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Delegates to a recursive Authorize on the attachment's parent, identified by EntityId.
        /// That call runs the license check again and is handled by the quick note authorizer.
        /// </summary>
        private async Task<bool> CanUserDeleteQuickNoteAttachment(IUserIds initiatingUser, PrivateableQueriedAttachment targetQuickNoteAttachment)
        {
            if (targetQuickNoteAttachment is null)
            {
                return false;
            }
            
            // EntityId is turned into a string because Authorize takes the entity ID in string
            // form.
            return await Authorize(EntityType.QuickNote, EntityClaim.EditQuickNote, targetQuickNoteAttachment.EntityId.ToString(), initiatingUser);
        }
        
        /// <summary>
        /// Follows the same delegation as the delete check, with the read-level claim.
        /// </summary>
        private async Task<bool> CanUserViewQuickNoteAttachment(IUserIds initiatingUser, PrivateableQueriedAttachment targetQuickNoteAttachment)
        {
            if (targetQuickNoteAttachment is null)
            {
                return false;
            }
            
            return await Authorize(EntityType.QuickNote, EntityClaim.GetQuickNote, targetQuickNoteAttachment.EntityId.ToString(), initiatingUser);
        }
        
        /// <summary>
        /// The target user must exist and use Obverel authentication. Admins may then change the
        /// password, and for anyone else the license's CanUserManageOtherUser decides.
        /// </summary>
        private async Task<bool> UserCanChangePasswordOfSelectedUser(string initiatingUserId, string targetUserId, string actingUserId)
        {
            // Get the target user
            if (targetUserId is null)
                return false;

            var user = await _userRepository.GetById(targetUserId);
            // The cast makes the comparison nullable, so a missing user yields null, fails the
            // equality and is denied without a null dereference.
            if ((UserAuthenticationType?)user?.AuthenticationType != UserAuthenticationType.Obverel)
                return false;

            // Resolve by SysAdmins and Users who specifically have User/ManageUsers permission
            if (_applicationLicenseInteractor.IsUserSysAdmin(initiatingUserId) ||
                _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ManageUsers))
            {
                return true;
            }

            // Otherwise, use the application license method for the rest
            return _applicationLicense.CanUserManageOtherUser(actingUserId, targetUserId);
        }

        /// <summary>
        /// All four conditions must hold: the target ID is present, the target user exists, the
        /// target holds ManageApiTokens, and the initiating user is a sysadmin. Evaluation stops at
        /// the first failure, so a null target never reaches the repository.
        /// </summary>
        private async Task<bool> UserCanManageApiTokensOfSelectedUser(string initiatingUserId, string targetUserId, string actingUserId)
        {
            // Resolve by SysAdmins and Api Token management permission
            return targetUserId is not null
                   && await _userRepository.DoesExist(targetUserId)
                   && _applicationLicenseInteractor.DoesUserHavePermission(targetUserId, UserPermissions.ManageApiTokens)
                   && _applicationLicenseInteractor.IsUserSysAdmin(initiatingUserId);
        }
        
        /// <summary>
        /// A null ID or a user not found in the repository denies before any permission is checked.
        /// </summary>
        private async Task<bool> UserCanViewDistributionList(string initiatingUserId, string targetUserId)
        {
            // Get the target user
            if (targetUserId is null || await _userRepository.GetById(targetUserId) is null)
            {
                return false;
            }

            // Resolve by SysAdmins and Users who specifically have User/ManageUsers permission or by 
            // users with the ViewOtherUsersInformation Permission
            return _applicationLicenseInteractor.IsUserSysAdmin(initiatingUserId) ||
                   _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ManageUsers) ||
                   _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ViewOtherUsersInformation);
        }

        /// <summary>
        /// The clone is allowed only if the initiating user can administer users in the target's
        /// primary organization. A target with no primary organization, including a null target ID,
        /// is denied.
        /// </summary>
        private async Task<bool> UserCanCloneSelectedUser(string initiatingUserId, string targetUserId, string actingUserId)
        {
            var organization = await _organizationRepository.GetPrimaryForUser(new UserFilter
                    { UserId = StringFilter.MatchAny(targetUserId)});
            
            // Without an organization there is no scope to check administration against.
            if (organization is null)
            {
                return false;
            }
            
            return await _userInteractor.CanUserAdministerUsersInOrganization(initiatingUserId, organization.Id);
        }

        /// <summary>
        /// Only a sysadmin or the user themselves may view a profile. The IDs are compared ignoring
        /// case, and a null target is denied.
        /// </summary>
        private bool UserCanViewProfileOfSelectedUser(string initiatingUserId, string targetUserId, string actingUserId)
        {
            if (targetUserId is null)
                return false;

            // Resolve by SysAdmins and the users themselves
            return _applicationLicenseInteractor.IsUserSysAdmin(initiatingUserId) ||
                string.Equals(initiatingUserId, targetUserId, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Searches for at most one field with the given ID, using page size 1 on page 1. The claim
        /// is granted when the caller holds ManageUserDefinedFields or the field is not private.
        /// </summary>
        private async Task<bool> UserCanViewUserDefinedField(int fieldId, string initiatingUserId)
        {
            var userDefinedFields =
                await _userUserDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                {
                    PageSize = 1,
                    PageNumber = 1,
                    Filter = new UserDefinedFieldFilter
                    {
                        IsPrivate = new BooleanFilter { Type = BooleanMatchType.Equals },
                        Id = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { fieldId } }
                    }
                });

            // A field that is not found counts as not private, so the function then returns true
            // even without the permission.
            var userDefinedField = userDefinedFields.Items.SingleOrDefault();
            var isFieldPrivate = userDefinedField?.IsPrivate ?? false;

            // The permission check comes first, so holders of ManageUserDefinedFields see private
            // fields too.
            return _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ManageUserDefinedFields) || !isFieldPrivate;
        }

        /// <summary>
        /// Visibility is whatever the asset search returns for the caller's context user info. A
        /// match on the ID grants the claim.
        /// </summary>
        private async Task<bool> UserCanSeeAsset(int assetIid, IUserIds initiatingUser)
        {
            var filter = new AdvancedRootFilter<AssetFilter, AssetSortOptions>
            {
                Filter = new AssetFilter
                {
                    Id = assetIid
                }
            };

            // The context user info is resolved from the initiating user's ID and passed along
            // with the filter to the asset search.
            var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
            var assets = await _assetRepository.Search(filter, contextUser);

            // TotalItems is used instead of the page contents, so a single matching asset anywhere
            // in the results is enough.
            return assets.TotalItems > 0;
        }
        
        /// <summary>
        /// A null compliance response counts as compliant: the null-conditional yields null, which
        /// is not equal to true.
        /// </summary>
        private async Task<bool> IsLicenseOutOfCompliance()
        {
            var complianceDetails = await _licenseComplianceDetailsInteractor.GetComplianceDetails();
            return complianceDetails?.Data.IsOutOfCompliance == true;
        }

        /// <summary>
        /// Serves both public entry points. For GetProfile the compliance lookup is never made at
        /// all.
        /// </summary>
        private async Task<bool> IsLicenseOutOfComplianceForClaim(EntityClaim claim)
        {
            // Profile lookups stay available while the license is out of compliance
            var checkDetails = claim is not EntityClaim.GetProfile;
            // checkDetails is evaluated first, so the awaited compliance lookup runs only for
            // claims other than GetProfile.
            return checkDetails && await IsLicenseOutOfCompliance();
        }
    }
}
