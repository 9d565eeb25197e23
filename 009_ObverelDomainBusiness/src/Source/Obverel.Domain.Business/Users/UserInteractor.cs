/*
 * Serves as the business layer for user accounts. It handles user lookups and searches, creating
 * and updating users, user-defined list fields, profile-change notices and password-expiration
 * warnings. Most public methods follow the same pattern: build a response, check claims through
 * the claims authorizer, validate with FluentValidation, then call the user repository and put the
 * result or an info message in the response. Org-level admins get a narrower path than full
 * admins. Their filters are rewritten to stay within the acting user's organization memberships,
 * and their edits are checked against what they may change. Requested permission sets are
 * rewritten before saving: sys-admin-implied flags are stripped and dependent flags are added.
 */
using FluentValidation;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.Business.UserDefinedFields;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;


namespace Obverel.Domain.Business.Users
{
    /// <summary>
    /// Extends the generic user search base with the user filter, sort and model types, and passes
    /// it the logger, filter validator, repository, parameter interactor and authorizer. The
    /// overridden paged-search and filter-restriction hooks further down are what this class
    /// supplies to that base.
    /// </summary>
    public class UserInteractor(IUserRepository? userRepository,
                                IOrganizationRepository? organizationRepository,
                                IProfileChangeNotification? profileChangeNotification,
                                IApplicationParameterInteractor? parameterInteractor,
                                IClaimsAuthorizer? claimsAuthorizer,
                                IApplicationLicenseInteractor? applicationLicenseInteractor,
                                IContextUserInteractor? contextUserInteractor,
                                IPasswordManager? passwordManager,
                                ILogger<UserInteractor> logger,
                                IValidator<UserFilter>? userFilterValidator,
                                IValidator<ListUdfOptionFilter>? listUdfOptionFilterValidator,
                                IValidator<CreateUser>? createUserValidator,
                                IValidator<UpdateUser>? updateUserValidator,
                                ICachedParametersRepository? cachedParametersRepository,
                                IUserSessionRepository? userSessionRepository) :
        UserSearchInteractor<UserFilter, UserSortOptions, User>(
            logger, 
            userFilterValidator, 
            userRepository, 
            parameterInteractor, 
            claimsAuthorizer), 
        IUserInteractor, 
        IUserDefinedFieldsPermissions
    {
        /// <summary>
        /// Most dependencies are stored as given, even when null, so a missing one only fails when
        /// a method uses it. The license interactor, claims authorizer, filter validator and create
        /// and update validators are checked here and throw during construction instead.
        /// </summary>
        private readonly IUserRepository? _userRepository = userRepository;
        private readonly IOrganizationRepository? _organizationRepository = organizationRepository;
        private readonly IProfileChangeNotification? _profileChangeNotification = profileChangeNotification;
        private readonly IApplicationParameterInteractor? _parameterInteractor = parameterInteractor;
        private readonly IApplicationLicenseInteractor? _applicationLicenseInteractor = applicationLicenseInteractor ??
            throw new ArgumentNullException(nameof(applicationLicenseInteractor));

        private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer ??
            throw new ArgumentNullException(nameof(claimsAuthorizer));

        private readonly IContextUserInteractor _contextUserInteractor = contextUserInteractor!;
        private readonly ICachedParametersRepository? _cachedParametersRepository = cachedParametersRepository;
        private readonly IUserSessionRepository? _userSessionRepository = userSessionRepository;
        private readonly IPasswordManager? _passwordManager = passwordManager;

        private readonly IValidator<UserFilter> _userFilterValidator = userFilterValidator ??
            throw new ArgumentException(nameof(userFilterValidator));

        private readonly IValidator<CreateUser> _createUserValidator = createUserValidator ??
            throw new ArgumentNullException(nameof(createUserValidator));

        private readonly IValidator<UpdateUser> _updateUserValidator = updateUserValidator ??
            throw new ArgumentNullException(nameof(updateUserValidator));

        private readonly IValidator<ListUdfOptionFilter>? _listUdfOptionFilterValidator = listUdfOptionFilterValidator;

        /// <summary>
        /// Each claim array holds exactly three entries, one per user list, in list order. The
        /// entries are picked by position in IsUserAuthorizedToPerformActionAgainstUdfListItem and
        /// the UDF methods, so reordering or adding entries changes which claim guards which list.
        /// </summary>
        private readonly AuthorizationClaim[] _udfListItemAddClaims = [
            AuthorizationClaim.UDFListItem_Add_UserList1,
            AuthorizationClaim.UDFListItem_Add_UserList2,
            AuthorizationClaim.UDFListItem_Add_UserList3];

        private readonly AuthorizationClaim[] _udfListItemEditClaims = [
            AuthorizationClaim.UDFListItem_Edit_UserList1,
            AuthorizationClaim.UDFListItem_Edit_UserList2,
            AuthorizationClaim.UDFListItem_Edit_UserList3];

        private readonly AuthorizationClaim[] _udfListItemDeleteClaims = [
            AuthorizationClaim.UDFListItem_Delete_UserList1,
            AuthorizationClaim.UDFListItem_Delete_UserList2,
            AuthorizationClaim.UDFListItem_Delete_UserList3];

        private readonly AuthorizationClaim[] _udfListItemListClaims = [
            AuthorizationClaim.UDFListItem_List_UserList1,
            AuthorizationClaim.UDFListItem_List_UserList2,
            AuthorizationClaim.UDFListItem_List_UserList3];

        /// <summary>
        /// Maps a list id and an action's claim array to a single claim and asks the authorizer.
        /// Ids outside the User_1 to User_3 range return false without consulting the authorizer.
        /// </summary>
        private async Task<bool> IsUserAuthorizedToPerformActionAgainstUdfListItem(AuthorizationClaim[] actionClaims,
            IUserIds user, int listId)
        {
            if (listId < (int)Globals.UdfListNumber.User_1 || listId > (int)Globals.UdfListNumber.User_3)
            {
                return false;
            }

            // The claim is chosen by position, as listId minus 5. The range check above is the
            // only guard on this index within this method.
            var actionClaim = actionClaims[listId - 5];

            return await _claimsAuthorizer.Authorize(actionClaim, user);
        }

        /// <summary>
        /// Asks the repository whether the user holds the can-view-users membership flag for the
        /// given organization. This is the fallback used after the primary-organization check.
        /// </summary>
        private async Task<bool> DoesUserHaveCanViewUsersForOrganization(string userId, int organizationId)
        {
            return await _userRepository.GetCanViewUsersForOrganizationMembership(userId, organizationId);
        }

        /// <summary>
        /// A user with no primary organization compares null against the id and so yields false.
        /// </summary>
        private async Task<bool> DoesUserHaveSamePrimaryOrganization(string userId, int organizationId)
        {
            var user = await _userRepository.GetById(userId);

            return user.PrimaryOrganization?.Id == organizationId;
        }

        /// <summary>
        /// Holds the three permission answers needed by CanUserAdministerUsersInOrganization, so
        /// the license interactor is queried once per decision.
        /// </summary>
        internal class NeededUserPermissions
        {
            public bool IsSysAdmin;
            public bool HasCanAdministrate;
            public bool HasCanAdministerUsersInOrganization;
        }

        /// <summary>
        /// Runs all three license lookups on every call, even when the first answer alone would
        /// decide the result.
        /// </summary>
        private NeededUserPermissions GetPermissionsFor_CanUserAdministerUsersInOrganization(string userId)
        {
            return new NeededUserPermissions
            {
                IsSysAdmin = _applicationLicenseInteractor.IsUserSysAdmin(userId),
                HasCanAdministrate =
                    _applicationLicenseInteractor.DoesUserHavePermission(userId, UserPermissions.CanAdministrate),
                HasCanAdministerUsersInOrganization =
                    _applicationLicenseInteractor.DoesUserHavePermission(userId,
                        UserPermissions.CanAdministerUsersInOrganization)
            };
        }

        /// <summary>
        /// Wraps the repository user in a service response without any authorization or error
        /// handling. GetUser below returns the same lookup unwrapped.
        /// </summary>
        public async Task<ServiceLayerResponse<User>> GetById(string userId)
        {
            return new ServiceLayerResponse<User>(await _userRepository.GetById(userId));
        }

        public Task<User> GetUser(string userId)
        {
            return _userRepository.GetById(userId);
        }

        /// <summary>
        /// Any repository exception is logged and turned into an empty result, so callers can't
        /// tell a failure from no matches.
        /// </summary>
        public async Task<IEnumerable<User>> RetrieveAssignableUsers(string query, string userId)
        {
            try
            {
                return await _userRepository.GetAssignableUsers(query, userId);
            }
            catch (Exception e)
            {
                LogAdapter.Error(Logger, "", e);

                return [];
            }
        }

        public async Task<IEnumerable<User>> RetrieveNextActionableUsers(string query, string userId)
        {
            try
            {
                // The list length comes from an application parameter, with 20 when it is unset. A
                // value of 0 or less makes Take return nothing.
                var listSize = _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                    Globals.ApplicationParameter.AssignedToNextActionableUsers, 20);

                return (await _userRepository.GetNextActionableUsers(query, userId)).Take(listSize);
            }
            catch (Exception e)
            {
                LogAdapter.Error(Logger, "", e);

                return [];
            }
        }

        /// <summary>
        /// Forwards the change to the notification service only when the
        /// EmailWhenUserProfileIsChanged parameter is on. That parameter defaults to off, so
        /// nothing is sent unless it is set.
        /// </summary>
        public async Task OnProfileChange(string userId,
                                    string oldEmail,
                                    string newEmail,
                                    bool hasPropertyChanged,
                                    string? initiatingUser)
        {
            bool isEnabled = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                Globals.ApplicationParameter.EmailWhenUserProfileIsChanged, defaultValue: false);
            if (isEnabled)
            {
                await _profileChangeNotification.OnProfileChange(userId, oldEmail, newEmail, hasPropertyChanged, initiatingUser);
            }
        }

        public async Task<SaveUdfListItemResult> SaveUdfListItem(int listNumber,
                                                                          int id,
                                                                          string? name,
                                                                          double displayOrder,
                                                                          IUserIds initiatingUser)
        {
            // Converts the 1-based list number to a list id before the claim check. For example,
            // listNumber 1 gives User_1 and 3 gives User_3, while 0 or 4 falls outside the range
            // and is reported as not authorized. This method always checks the add claim, whether
            // the id is new or existing.
            if (!await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemAddClaims, initiatingUser,
                    (int)Globals.UdfListNumber.User_1 + listNumber - 1))
            {
                return new SaveUdfListItemResult
                {
                    WasSuccessful = false,
                    Message = "User is not authorized."
                };
            }

            // The repository receives the raw listNumber and not the converted id. Its failures
            // are logged and reported as a generic message instead of being thrown.
            var udfOption = new UserUdfOption { Id = id, DisplayText = name, DisplayOrder = displayOrder };
            try
            {
                await _userRepository.SaveUdfListItem(listNumber, udfOption, initiatingUser.Id);
            }
            catch (Exception e)
            {
                LogAdapter.Error(Logger, "", e);

                return new SaveUdfListItemResult
                {
                    WasSuccessful = false,
                    Message = "Something went wrong.  Try again."
                };
            }

            return new SaveUdfListItemResult
            {
                WasSuccessful = true,
                Message = "Saved Successfully."
            };
        }

        /// <summary>
        /// These four public checks pass the list id straight through. Unlike SaveUdfListItem, they
        /// expect the caller to supply the list id, not a 1-based list number.
        /// </summary>
        public async Task<bool> DoesUserHavePermissionToAddUdfListItems(IUserIds user, int udfListId)
        {
            return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemAddClaims, user, udfListId);
        }

        public async Task<bool> DoesUserHavePermissionToEditUdfListItems(IUserIds user, int listNumber)
        {
            return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemEditClaims, user, listNumber);
        }

        public async Task<bool> DoesUserHavePermissionToDeleteUdfListItems(IUserIds user, int listNumber)
        {
            return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemDeleteClaims, user, listNumber);
        }

        public async Task<bool> DoesUserHavePermissionToListUdfListItems(IUserIds user, int listNumber)
        {
            return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemListClaims, user, listNumber);
        }

        /// <summary>
        /// Grants access when the initiating user is a sys admin or has CanAdministrate. With only
        /// CanAdministerUsersInOrganization, access requires that the target organization is the
        /// user's primary organization or one they hold can-view-users membership for. A blank user
        /// id or an organization id of 0 or less returns false before any lookup.
        /// </summary>
        public async Task<bool> CanUserAdministerUsersInOrganization(string initiatingUserId,
            int organizationIdOfTargetUser)
        {
            if (string.IsNullOrWhiteSpace(initiatingUserId) || organizationIdOfTargetUser <= 0)
            {
                return false;
            }

            var permissions = GetPermissionsFor_CanUserAdministerUsersInOrganization(initiatingUserId);

            if (permissions.IsSysAdmin || permissions.HasCanAdministrate)
            {
                return true;
            }

            if (permissions.HasCanAdministerUsersInOrganization)
            {
                // The primary-organization check comes first because it needs only the user
                // record. The membership query runs only when that check fails.
                var association = await DoesUserHaveSamePrimaryOrganization(initiatingUserId, organizationIdOfTargetUser);

                if (!association)
                {
                    association =
                        await DoesUserHaveCanViewUsersForOrganization(initiatingUserId, organizationIdOfTargetUser);
                }

                return association;
            }

            return false;
        }

        public Task<int> GetCountForPrimaryOrganization(int primaryOrganizationId)
        {
            return _userRepository!.GetCountForPrimaryOrganization(primaryOrganizationId);
        }

        public async Task<ServiceLayerResponse<UdfDefinition>> GetUserDefinedFieldDefinitionWithoutListOptions(int udfListId, IUserIds initiatingUser)
        {

            try
            {
                // The response starts with an empty definition, so callers get non-null data even
                // on the unauthorized path.
                var response = new ServiceLayerResponse<UdfDefinition>().SetData(new UdfDefinition());

                // There is no range check before this array index. An id whose offset falls
                // outside the three claims throws inside the try and ends in the generic failure
                // response.
                if (!await _claimsAuthorizer.Authorize(_udfListItemListClaims[udfListId - 5], initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("You are not authorized to view user defined user fields.");
                }

                // The repository is asked for the definition only after the list claim passes. Its
                // result replaces the empty placeholder set at the start.
                var udfDefinition =
                    await _userRepository!.GetUserDefinedFieldDefinitionWithoutListOptions(udfListId);

                return response.SetData(udfDefinition);
            }
            catch (Exception ex)
            {
                // On any error the method logs and returns a fresh failure response carrying an
                // empty definition, so callers still get non-null data.
                LogAdapter.Error(Logger, ex.Message, ex);
                return new ServiceLayerResponse<UdfDefinition>()
                    .AddInfo<Failure>("Something went wrong.")
                    .SetData(new UdfDefinition());
            }
        }

        public async Task<PagedServiceLayerResponse<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId,
            ListUdfOptionFilter filter, IUserIds initiatingUser)
        {
            try
            {
                // The order of checks is paging defaults, then filter validation, then list-id
                // range, then the list claim. An invalid filter is reported even for an
                // out-of-range list, and the claim index is only reached once the id is known to
                // be in range.
                var response = new PagedServiceLayerResponse<ListUdfOption>().SetData(new List<ListUdfOption>());

                // The PageListSize parameter falls back to 0 here. The filter decides whether it
                // already has paging and whether this value is used.
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                    "PageListSize", 0));

                await response.AddValidationAsync(_listUdfOptionFilterValidator, filter);

                if (response.IsValidationError)
                {
                    return response;
                }

                if (udfListId is < (int)Globals.UdfListNumber.User_1 or > (int)Globals.UdfListNumber.User_3)
                {
                    return response.AddInfo<Failure>("Invalid UDF List Id");
                }

                if (!await _claimsAuthorizer.Authorize(_udfListItemListClaims[udfListId - 5], initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("You are not authorized to view user defined user fields.");
                }

                var udfListOptionPage =
                    await _userRepository!.GetPagedUserDefinedFieldListOptions(udfListId, filter);

                // Only one page of items is returned, together with the total count and the
                // filter's paging values, so callers can page further.
                return response.SetData(udfListOptionPage.Items).AddPagingInformation(udfListOptionPage.TotalItems, filter);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);

                return new PagedServiceLayerResponse<ListUdfOption>()
                    .SetData(new List<ListUdfOption>())
                    .AddInfo<Failure>("Something went wrong.");
            }
        }

        public async Task<ServiceLayerResponse<IEnumerable<UdfDefinition>>> GetUserDefinedUserFieldDefinitions(IUserIds user)
        {
            // Starts with an empty list so the unauthorized and failure paths still carry non-null
            // data.
            var response = new ServiceLayerResponse<IEnumerable<UdfDefinition>>()
                .SetData(new List<UdfDefinition>()) as ServiceLayerResponse<IEnumerable<UdfDefinition>>;

            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.UDFDefinition_List_User, user))
                {
                    return response.AddInfo<Unauthorized>("Must have permission to view user defined field definitions.");
                }

                var udfDefinitions = await _userRepository.GetUdfDefinitions();

                return response.SetData(udfDefinitions);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);

                // The failure path logs the exception and then lets the response's own exception
                // handler shape the error returned to the caller.
                return response.HandleException(ex);
            }
        }

        public async Task<ServiceLayerResponse<IEnumerable<ListUdfOption>>> SaveListUserDefinedFieldOptions(
            int udfListId, IEnumerable<ListUdfOption> udfListOptions, IUserIds initiatingUser)
        {
            try
            {
                var response = new ServiceLayerResponse<IEnumerable<ListUdfOption>>();

                // The options are materialised once, so the checks below and the repository all
                // see the same items.
                var udfListOptionsList = udfListOptions.ToList();

                // Options with Id 0 count as additions and Id above 0 as edits. A batch mixing
                // both needs both the add and the edit permission, and the add check runs first.
                var anyEdits = udfListOptionsList.Any(o => o.Id > 0);

                if (udfListOptionsList.Any(o => o.Id == 0) &&
                    !await DoesUserHavePermissionToAddUdfListItems(initiatingUser, udfListId))
                {
                    return response.AddInfo<Unauthorized>("You are not authorized to add options to user user defined list fields.");
                }

                if (anyEdits && !await DoesUserHavePermissionToEditUdfListItems(initiatingUser, udfListId))
                {
                    return response.AddInfo<Unauthorized>("You are not authorized to edit options on user user defined list fields.");
                }

                // The repository gets the whole batch in one call. Its returned options become the
                // response data, so any ids it assigns to new options come back to the caller.
                var savedOptions = await _userRepository.SaveListUserDefinedFieldOptions(udfListId, udfListOptionsList,
                    initiatingUser.Id);

                return response.SetData(savedOptions);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);

                return new ServiceLayerResponse<IEnumerable<ListUdfOption>>()
                    .AddInfo<Failure>("Something went wrong.")
                    .SetData(new List<ListUdfOption>());
            }
        }

        public async Task<ServiceLayerResponse<bool>> DeleteListUserDefinedFieldOption(
            int udfListId, int udfListOptionId, IUserIds initiatingUser)
        {
            try
            {
                // Only the delete claim for the list is checked before the repository call. The
                // returned flag is whatever the repository reports about the deletion.
                if (!await DoesUserHavePermissionToDeleteUdfListItems(initiatingUser, udfListId))
                {
                    return new ServiceLayerResponse<bool>()
                        .AddInfo<Unauthorized>("You are not authorized to delete options from user user defined list fields.");
                }

                var udfListOptionsWereDeleted = await _userRepository.DeleteListUserDefinedFieldOption(udfListId, udfListOptionId,
                    initiatingUser.Id);
                return new ServiceLayerResponse<bool>().SetData(udfListOptionsWereDeleted);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);
                return new ServiceLayerResponse<bool>()
                    .AddInfo<Failure>("Something went wrong.")
                    .SetData(false);
            }
        }

        /// <summary>
        /// The plain overload passes 0 as the permission mask, which the repository receives
        /// unchanged.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<User>>> Get(UserFilter filter, IUserIds user)
        {
            return await GetUsers(filter, 0, user);
        }

        public async Task<ServiceLayerResponse<IEnumerable<User>>> Get(UserFilter filter, Permission hasAnyPermissions, IUserIds user)
        {
            return await GetUsers(filter, hasAnyPermissions, user);
        }

        /// <summary>
        /// Validation runs before authorization, so an invalid filter is reported even to
        /// unauthorized callers. Full admins search with the filter as given. Org admins first have
        /// the filter narrowed to users they may see, and if that narrowing shows nothing can
        /// match, the empty successful response is returned as is.
        /// </summary>
        private async Task<ServiceLayerResponse<IEnumerable<User>>> GetUsers(UserFilter filter, Permission hasAnyPermissions, IUserIds user)
        {
            var response = new ServiceLayerResponse<IEnumerable<User>>()
                .SetData(new List<User>()) as ServiceLayerResponse<IEnumerable<User>>;

            await ValidateUserFilter(filter, response);
            
            if (!response.IsSuccess)
            {
                return response;
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Admin_View_User_List, user))
            {
                return await AddUsersToResponse(filter, hasAnyPermissions, response);
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.OrgAdmin_View_User_List, user))
            {
                // The acting user's full record is loaded because the narrowing needs its agent
                // flag and user number.
                var initiatingUser = await _userRepository.GetById(user.Id);

                if (!await IsFilterValidAfterTransformationRestrictingToVisibleUsers(initiatingUser, filter))
                {
                    return response;
                }

                return await AddUsersToResponse(filter, hasAnyPermissions, response);
            }

            return response.AddInfo<Unauthorized>("You do not have permission to view users");
        }

        private async Task<ServiceLayerResponse<IEnumerable<User>>> AddUsersToResponse(UserFilter filter,
            Permission hasAnyPermissions,
            ServiceLayerResponse<IEnumerable<User>> response)
        {
            var users = await _userRepository.Get(filter, hasAnyPermissions);

            return response.SetData(users);
        }

        /// <summary>
        /// Fills in paging from the PageListSize parameter (default 0) before validating, so the
        /// validator sees the paged filter. Any errors are added to the given response instead of
        /// being returned.
        /// </summary>
        private async Task ValidateUserFilter<T>(UserFilter filter, T response) where T : ServiceLayerResponse<IEnumerable<User>>
        {
            filter.SetDefaultPagingIfNeeded(
                _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                    "PageListSize", 0));

            await response.AddValidationAsync(_userFilterValidator, filter);
        }

        public async Task<ServiceLayerResponse<UserProfile>> GetProfile(string userId)
        {
            // The profile comes from the repository. The permission summary is then rebuilt from
            // the license interactor's view of the same user id.
            var user = await _userRepository.GetProfile(userId);

            var permissions = _applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(userId);

            // Each flag is a bitmask test. CanAdmin is true when any bit of
            // AdminForEverythingAllOrgs is set, and the same holds for the read-only flag, not
            // only when every bit is set.
            user.Permission = new PublicPermission()
            {
                IsSysAdmin = permissions.IsSystemAdministrator,
                CanAdmin = (permissions.Permissions & Permission.AdminForEverythingAllOrgs) != 0,
                IsReadOnlyAdmin = (permissions.Permissions & Permission.ReadOnlyAdminForEverythingAllOrgs) != 0
            };

            return new ServiceLayerResponse<UserProfile>
            {
                Data = user
            };
        }
        public async Task<IEnumerable<ComboBoxItem>> GetOrganizationMembersForSubmit(int? organizationId, string userId, string? searchText)
        {
            // The same search text is placed in both the user-id and display-name filters, both as
            // contains matches. How the two filters combine is left to the repository.
            var filter = new UserFilter
            {
                UserId = new Models.Filters.FieldFilters.StringFilter
                {
                    Type = Models.Filters.FieldFilters.StringMatchType.Contains,
                    Values = [searchText]
                },
                DisplayName = new Models.Filters.FieldFilters.StringFilter
                {
                    Type = Models.Filters.FieldFilters.StringMatchType.Contains,
                    Values = [searchText]
                },
            };

            // Here PageListSize falls back to 25, unlike the 0 used by the other searches in this
            // class.
            filter.SetDefaultPagingIfNeeded(
                _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                    "PageListSize", 25));
            
            // The results are reduced to id and display-name pairs and copied into a list.
            return (await _userRepository.GetOrganizationMembersForSubmit(organizationId, userId, filter))
                .Select(u => new ComboBoxItem(u.Id, u.DisplayName))
                .ToList();
        }
        public async Task<ExistingOrganization> GetPrimaryOrganizationForUser(string userId)
        {
            // Builds an exact-match user-id filter so the organization repository can look up that
            // single user's primary organization.
            var filter = new UserFilter
            {
                UserId = new Models.Filters.FieldFilters.StringFilter
                {
                    Type = Models.Filters.FieldFilters.StringMatchType.Equals,
                    Values = [userId]
                },
            };
            return await _organizationRepository.GetPrimaryForUser(filter);
        }

        public async Task<UserOrganizationAndLocation?> GetOrganizationAndLocationIdAndName(string userId)
        {
            return await _userRepository.GetUsersOrganizationAndLocation(userId);
        }

        /// <summary>
        /// Steps run in a fixed order: strip sys-admin-implied flags, check the caller may create
        /// this kind of user, validate, create, then reload the user by the new user number.
        /// Authorization and validation both stop at the first failing step. Data is null if the
        /// reload finds nothing.
        /// </summary>
        public async Task<ServiceLayerResponse<User>> Create(CreateUser userToCreate, IUserIds user)
        {

            try
            {
                var result = new ServiceLayerResponse<User>();

                // Stripping runs before validation, so the validator sees the reduced permission
                // set and not the one that was requested.
                if (userToCreate.IsSysAdmin)
                {
                    userToCreate.Permissions = RemoveImplicitSysAdminPermissionsFromGivenPermissionSet(userToCreate.Permissions);
                }

                await AuthorizeUserCreation(userToCreate, user, result);
                if (!result.IsSuccess)
                {
                    return result;
                }

                await result.AddValidationAsync(_createUserValidator, userToCreate);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // The repository returns the new user number, which is used to read the created
                // user back with Permission.None as the mask.
                var newUserId = await _userRepository!.CreateUser(userToCreate, user.Id);

                var resultingUsers = await _userRepository.Get(new UserFilter
                {
                    UserNumber = new IntFilter
                    {
                        Type = IntMatchType.Equals,
                        Values = [newUserId]
                    }
                }, Permission.None);

                result.SetData(resultingUsers.FirstOrDefault());

                return result;
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);

                return new ServiceLayerResponse<User>().AddInfo<Failure>("Something went wrong.");
            }
        }

        /// <summary>
        /// Exceptions from anywhere in the update flow are logged and added to the same result
        /// object, so messages already on it are kept.
        /// </summary>
        public async Task<ServiceLayerResponse<User>> Update(UpdateUser userToUpdate, IUserIds user)
        {
            var result = new ServiceLayerResponse<User>();

            try
            {
                return await HandleUserUpdate(userToUpdate, user, result);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(Logger, ex.Message, ex);

                return result.AddInfo<Failure>("Something went wrong.");
            }
        }

        /// <summary>
        /// On success the response data is the user number that was passed in, not a value read
        /// back from the repository.
        /// </summary>
        public async Task<ServiceLayerResponse<int>> Delete(int userNbr, string initiatingUserId)
        {
            try
            {
                await _userRepository.Delete(userNbr, initiatingUserId);

                return new ServiceLayerResponse<int>().SetData(userNbr);
            }
            catch (Exception e)
            {
                LogAdapter.Error(Logger, "Something went wrong deleting a user", e);

                return new ServiceLayerResponse<int>().AddInfo<Failure>("Something went wrong.");
            }
        }

        /// <summary>
        /// Loads the initiating user's context and asks the repository for one page of users as
        /// edit records. The items and total count are then copied into the paged response.
        /// </summary>
        protected override async Task<PagedServiceLayerResponse<User>> AddPagedUsersToResponse(UserFilter filter,
            Permission hasAnyPermissions, PagedServiceLayerResponse<User> response, string? initiatingUserId)
        {
            var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUserId);
            var pagedUsers = await _userRepository.GetPaged(filter, hasAnyPermissions, contextUser, RecordType.Edit);

            return response.SetData(pagedUsers.Items).AddPagingInformation(pagedUsers.TotalItems, filter);
        }

        /// <summary>
        /// The overload without a permission mask delegates with 0, so both paged searches go
        /// through the same repository call.
        /// </summary>
        protected override async Task<PagedServiceLayerResponse<User>> AddPagedUsersToResponse(UserFilter filter,
            PagedServiceLayerResponse<User> response, string? initiatingUserId)
        {
            return await AddPagedUsersToResponse(filter, 0, response, initiatingUserId);
        }

        /// <summary>
        /// Sys-admin-implied flags are stripped before either update path runs. Full admins are
        /// checked before org admins, so a caller with both claims always takes the full-admin
        /// path.
        /// </summary>
        private async Task<ServiceLayerResponse<User>> HandleUserUpdate(UpdateUser desiredUserState, IUserIds user,
            ServiceLayerResponse<User> result)
        {
            if (desiredUserState.IsSysAdmin)
            {
                desiredUserState.Permissions = RemoveImplicitSysAdminPermissionsFromGivenPermissionSet(desiredUserState.Permissions);
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Admin_Edit_User, user))
            {
                return await HandleUserUpdateForTrueAdmins(desiredUserState, user.Id, result);
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.OrgAdmin_Edit_MemberUser, user))
            {
                return await HandleUserUpdateForUserAdmins(desiredUserState, user.Id, result);
            }

            return result.AddInfo<Unauthorized>("You do not have permission to edit Users.");
        }

        private async Task<ServiceLayerResponse<User>> HandleUserUpdateForTrueAdmins(UpdateUser desiredUserState,
            string userId, ServiceLayerResponse<User> result)
        {
            // The target user is loaded with no visibility limits. An unknown user number ends
            // with NotFound, and system users are refused before validation.
            var users = await _userRepository.Get(new UserFilter
            {
                UserNumber = new IntFilter
                {
                    Type = IntMatchType.Equals,
                    Values = [desiredUserState.UserNumber]
                }
            }, 0);

            var userPreUpdate = users.FirstOrDefault(u => u.UserNumber == desiredUserState.UserNumber);
            if (userPreUpdate == null)
            {
                return result.AddInfo<NotFound>("No User found.");
            }

            if (userPreUpdate.IsSystemUser)
            {
                return result.AddInfo<ValidationError>("System Users can not be Updated");
            }

            await ValidateUserUpdate(desiredUserState, userPreUpdate, result);
            if (result.HasErrors)
            {
                return result;
            }

            // Dependent flags are added after validation, so the validator sees the permissions as
            // requested. The repository then stores the expanded set. The profile notice gets both
            // the before and after states.
            GrantDependentPermissionsForUser(desiredUserState);

            var userPostUpdate = await UpdateUserAndGetNewState(desiredUserState, userId);

            await _profileChangeNotification.OnProfileChange(userPostUpdate, userPreUpdate);

            return result.SetData(userPostUpdate);
        }

        private async Task<ServiceLayerResponse<User>> HandleUserUpdateForUserAdmins(UpdateUser desiredUserState,
            string userId, ServiceLayerResponse<User> result)
        {
            // Loads the acting user and their organization membership ids. These drive both the
            // visibility filter used to find the target and the checks on the requested changes.
            var actingUser = await _userRepository.GetById(userId);
            var orgMembershipIds = await GetOrganizationMembershipIds(actingUser.UserNumber);

            var filter = new UserFilter
            {
                UserNumber = new IntFilter
                {
                    Type = IntMatchType.Equals,
                    Values = [desiredUserState.UserNumber]
                }
            };

            // A target outside the acting admin's visibility comes back null. It is therefore
            // reported as NotFound, not as unauthorized.
            var userPreUpdate = await GetUserForUpdateWhileRespectingUserAdminVisibility(desiredUserState, filter,
                orgMembershipIds, actingUser);

            if (userPreUpdate == null)
            {
                return result.AddInfo<NotFound>("No User found.");
            }

            if (userPreUpdate.IsSystemUser)
            {
                return result.AddInfo<ValidationError>("System Users can not be Updated");
            }

            // Org-admin restrictions are checked before general validation. Every failed
            // restriction is added, and the update stops if any were.
            DetermineIfUserAdminIsAuthorizedToMakeDesiredChanges(desiredUserState, result, userPreUpdate, orgMembershipIds);

            if (result.HasErrors)
            {
                return result;
            }

            await ValidateUserUpdate(desiredUserState, userPreUpdate, result);
            if (result.HasErrors)
            {
                return result;
            }

            GrantDependentPermissionsForUser(desiredUserState);

            var userPostUpdate = await UpdateUserAndGetNewState(desiredUserState, userId);

            await _profileChangeNotification.OnProfileChange(userPostUpdate, userPreUpdate);

            return result.SetData(userPostUpdate);
        }

        /// <summary>
        /// HasFlag with a combined flag needs every bit of it to be set. Adding
        /// CreateOrgAccountOnlyUsers for ManageUserAccounts comes first, but ManageUserAccounts
        /// alone already adds ManageUserOrOrgAccounts in the last step. For example, a request with
        /// only ManageUserAccounts ends with ManageUserAccounts, CreateOrgAccountOnlyUsers and
        /// ManageUserOrOrgAccounts.
        /// </summary>
        private static void GrantDependentPermissionsForUser(UpdateUser desiredUserState)
        {
            if (desiredUserState.Permissions.HasFlag(Permission.AdminForEverythingInOrg))
            {
                desiredUserState.Permissions |=  Permission.ReadOnlyAdminForEverythingInOrg;
            }

            if (desiredUserState.Permissions.HasFlag(Permission.ManageUserAccounts))
            {
                desiredUserState.Permissions |= Permission.CreateOrgAccountOnlyUsers;
            }

            if (desiredUserState.Permissions.HasFlag(Permission.ManageUserAccounts) ||
                desiredUserState.Permissions.HasFlag(Permission.CreateOrgAccountOnlyUsers) ||
                desiredUserState.Permissions.HasFlag(Permission.Administrate) ||
                desiredUserState.Permissions.HasFlag(Permission.ViewAllData) ||
                desiredUserState.Permissions.HasFlag(Permission.ViewModifyAllData))
            {
                desiredUserState.Permissions |= Permission.ManageUserOrOrgAccounts;
            }
        }

        /// <summary>
        /// Checks do not short-circuit, so the response can carry up to three unauthorized
        /// messages. An admin with no memberships always fails the primary-organization check,
        /// because All over an empty list is true.
        /// </summary>
        private static void DetermineIfUserAdminIsAuthorizedToMakeDesiredChanges(UpdateUser desiredUserState,
            ServiceLayerResponse<User> result, User userPreUpdate, List<int> orgMembershipIds)
        {
            if (desiredUserState.IsAgent != userPreUpdate.IsAgent)
            {
                result.AddInfo<Unauthorized>("You do not have permission to change Agent status.");
            }

            if (orgMembershipIds.All(id => id != desiredUserState.PrimaryOrganizationId))
            {
                result.AddInfo<Unauthorized>(
                    "You do not have permission to set a Primary Organization of which you are not a member.");
            }

            if (desiredUserState.IsSysAdmin)
            {
                result.AddInfo<Unauthorized>("You do not have permission to grant system administrator access.");
            }
        }

        /// <summary>
        /// Changes the caller's filter in place. It limits primary organizations to the admin's
        /// memberships, hides agents from non-agent admins and always hides sys admins. The target
        /// is then picked from the results by user number.
        /// </summary>
        private async Task<User?> GetUserForUpdateWhileRespectingUserAdminVisibility(UpdateUser desiredUserState,
            UserFilter filter, List<int> orgMembershipIds, User actingUser)
        {
            filter.PrimaryOrganizationId = RestrictVisibilityByUserAdminsOrganizationMemberships(
                filter.PrimaryOrganizationId, orgMembershipIds);

            if (!actingUser.IsAgent)
            {
                filter.IsAgent = new Models.Filters.FieldFilters.BooleanFilter()
                {
                    Type = Models.Filters.FieldFilters.BooleanMatchType.IsFalse
                };
            }

            filter.IsSysAdmin = new Models.Filters.FieldFilters.BooleanFilter()
            {
                Type = Models.Filters.FieldFilters.BooleanMatchType.IsFalse
            };

            var users = await _userRepository.Get(filter, 0);

            var userPreUpdate = users.FirstOrDefault(u => u.UserNumber == desiredUserState.UserNumber);

            return userPreUpdate;
        }

        /// <summary>
        /// Writes the update and then reads the user back by user number. The returned user is null
        /// if the read finds nothing.
        /// </summary>
        private async Task<User> UpdateUserAndGetNewState(UpdateUser userToUpdate, string userId)
        {
            await _userRepository.UpdateUser(userToUpdate, userId);

            var users = await _userRepository.Get(new UserFilter
            {
                UserNumber = new IntFilter
                {
                    Type = IntMatchType.Equals,
                    Values = [userToUpdate.UserNumber]
                }
            }, 0);


            var userPostUpdate = users.FirstOrDefault();
            return userPostUpdate;
        }

        private async Task ValidateUserUpdate(UpdateUser userToUpdate, User foundUser,
            ServiceLayerResponse<User> result)
        {
            var expectedPermissionStateAfterUpdate = DetermineExpectedPermissionStatePostUpdate(userToUpdate, foundUser);

            // FluentValidation passes RootContextData to the validator's rules. The existing user
            // and the expected post-update permissions are supplied under these two keys, which
            // the validator reads by name.
            var validationContext = new ValidationContext<UpdateUser>(userToUpdate)
            {
                RootContextData =
                {
                    ["ExistingUser"] = foundUser,
                    ["PermissionsToValidate"] = expectedPermissionStateAfterUpdate
                }
            };

            await result.AddValidationAsync(_updateUserValidator, validationContext);
        }

        /// <summary>
        /// Permissions that the user has directly assigned are given by the user.Permissions value.
        /// Permissions that the user has inherited from things like their groups come back as additional GrantedPermissions entries on the ApplicationUserPermissions object.
        ///
        /// Since the permissions that the request wants to restrict must only apply to the permissions that the user has directly assigned, we need to find out what
        /// permissions the user would inherit no matter what permission set we're setting them with (so basically the result of subtracting user assigned permissions
        /// from all permissions that the user actually has), and then take the requested permission set minus these purely inherited permissions.  What we have left is exactly
        /// how we expect the users permissions to look after validating the update and updating the user.
        /// </summary>
        private Permission DetermineExpectedPermissionStatePostUpdate(UpdateUser userToUpdate, User foundUser)
        {
            // The granted permissions for the user are read once and shared by both helpers below.
            var applicationUserPermissions = _applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(foundUser.Id);

            var purelyInheritedPermissions = GetInheritedPermissionsThatWillRemainInheritedAfterUpdate(userToUpdate, applicationUserPermissions);

            var userAssignedPermissions = GetPermissionsFromRequestThatWeCareToValidate(userToUpdate, foundUser, applicationUserPermissions);

            // Worked example: group-inherited A, and requested permissions that reduce to B,
            // combine as A or B. This combined value is what the validator receives as
            // PermissionsToValidate.
            var expectedPermissionState = purelyInheritedPermissions | userAssignedPermissions;

            return expectedPermissionState;
        }

        private static Permission GetInheritedPermissionsThatWillRemainInheritedAfterUpdate(UpdateUser userToUpdate, ApplicationUserPermissions applicationUserPermissions)
        {
            // Only grants whose source type is group, compared without case, are counted. Whether
            // each grant is granted is not checked at this point.
            var inheritedPermissionsWhichWillNotBeOverridden = applicationUserPermissions.GrantedPermissions.Where(a =>
                a.SourceType.ToLower() == "group");

            //Non-agents cannot inherit agent level permissions.
            if (!userToUpdate.IsAgent)
            {
                inheritedPermissionsWhichWillNotBeOverridden = inheritedPermissionsWhichWillNotBeOverridden.Where(gp => !gp.IsSourceAgent);
            }

            var inheritedPermissions = inheritedPermissionsWhichWillNotBeOverridden.Select(a => a.Permission).ToList();

            // Aggregate without a seed throws on an empty sequence, so an empty set of grants
            // returns None first.
            if (!inheritedPermissions.Any())
            {
                return Permission.None;
            }

            var purelyInheritedPermissions = inheritedPermissions.Aggregate((cur, item) => cur | item);

            return purelyInheritedPermissions;
        }

        private static Permission GetPermissionsFromRequestThatWeCareToValidate(UpdateUser userToUpdate, User foundUser, ApplicationUserPermissions applicationUserPermissions)
        {
            // Only directly assigned grants that are marked as granted form the direct set. An
            // empty set gives None, again avoiding Aggregate on an empty sequence.
            var permissionsFromDirectAssignment = applicationUserPermissions.GrantedPermissions.Where(a =>
                a.SourceType.ToLower() == "user" && a.IsPermissionGranted);

            var permissionState = permissionsFromDirectAssignment.Any()
                ? permissionsFromDirectAssignment.Select(d => d.Permission).Aggregate((cur, item) => cur | item)
                : Permission.None;

            // The bits removed here are those that are requested, already on the user, and not
            // directly granted. Example: requested A or B, found A, B or C, direct A. Removed is
            // then B, and the result is A. Bits the user holds only indirectly are left out of
            // what gets validated.
            var desiredRemovedPermissions =
                userToUpdate.Permissions & foundUser.Permissions & ~permissionState;

            var userAssignedPermissions = userToUpdate.Permissions & ~desiredRemovedPermissions;

            return userAssignedPermissions;
        }

        /// <summary>
        /// Returns nothing and reports through the result. Full creators pass with no further
        /// checks. Org-only creators collect every failed restriction: the primary organization
        /// must be one of their memberships, agent users are refused, and only Obverel
        /// authentication is allowed. Callers need to check the result after this call.
        /// </summary>
        private async Task AuthorizeUserCreation(CreateUser userToCreate, IUserIds user, ServiceLayerResponse<User> result)
        {
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Admin_Create_User_Account, user))
            {
                return;
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.OrgAdmin_Create_MemberOrgOnlyUser, user))
            {
                // Memberships are looked up by user.Iid, not user.Id. If the caller has no
                // memberships, All returns true and the primary-organization check fails.
                if ((await _userRepository.GetOrganizationMemberships(user.Iid))
                    .All(u => u.Id != userToCreate.PrimaryOrganizationId))
                {
                    result.AddInfo<Unauthorized>(
                        "You do not have permission to add users with a primary organization that you are not a member of.");
                }

                if (userToCreate.IsAgent)
                {
                    result.AddInfo<Unauthorized>("You do not have permission to create agent users.");
                }

                if (userToCreate.AuthenticationType != (int)UserAuthenticationType.Obverel)
                {
                    result.AddInfo<Unauthorized>(
                        "You do not have permission to create non obverel-authenticated users.");
                }
                return;
            }

            result.AddInfo<Unauthorized>("You do not have permission to add users.");
        }

        /// <summary>
        /// Masks three flags out of the given set. For example, AdminForEverythingInOrg or
        /// ViewAllData becomes ViewAllData alone. All other bits pass through unchanged.
        /// </summary>
        private Permission RemoveImplicitSysAdminPermissionsFromGivenPermissionSet(Permission givenPermissions)
        {
            var permissionThatCanOnlyBeImplicitlyGrantedBySysAdminFlagOnUser = Permission.AdminForEverythingInOrg |
                                                                             Permission.ReadOnlyAdminForEverythingAllOrgs |
                                                                             Permission.ReadOnlyAdminForEverythingInOrg;

            var suggestedPermissions = givenPermissions & ~permissionThatCanOnlyBeImplicitlyGrantedBySysAdminFlagOnUser;

            return suggestedPermissions;
        }

        /// <summary>
        /// A null filter becomes an equals match over every membership. An existing filter keeps
        /// its match type and only keeps values that are also memberships, which can leave an empty
        /// list.
        /// </summary>
        private IntFilter RestrictVisibilityByUserAdminsOrganizationMemberships(
            IntFilter? filter, List<int> usersOrganizationMemberships)
        {
            if (filter == null)
            {
                filter = new IntFilter
                {
                    Type = IntMatchType.Equals,
                    Values = usersOrganizationMemberships
                };
            }
            else
            {
                filter.Values = filter.Values.Where(usersOrganizationMemberships.Contains).ToList();
            }

            return filter;
        }

        /// <summary>
        /// Narrows an org admin's search in place. It returns false when the filter explicitly asks
        /// for agents (from a non-agent) or for sys admins. Otherwise it forces those flags to
        /// false and limits primary organizations to the admin's memberships.
        /// </summary>
        protected override async Task<bool> IsFilterValidAfterTransformationRestrictingToVisibleUsers(User actingUser,
            UserFilter filter)
        {
            if (!actingUser.IsAgent)
            {
                if (filter.IsAgent != null && filter.IsAgent.Type == Models.Filters.FieldFilters.BooleanMatchType.IsTrue)
                {
                    return false;
                }

                filter.IsAgent = new Models.Filters.FieldFilters.BooleanFilter
                {
                    Type = Models.Filters.FieldFilters.BooleanMatchType.IsFalse,
                };
            }

            if (filter.IsSysAdmin != null && filter.IsSysAdmin.Type == Models.Filters.FieldFilters.BooleanMatchType.IsTrue)
            {
                return false;
            }

            filter.IsSysAdmin = new Models.Filters.FieldFilters.BooleanFilter
            {
                Type = Models.Filters.FieldFilters.BooleanMatchType.IsFalse,
            };

            var usersOrganizationMemberships = await GetOrganizationMembershipIds(actingUser.UserNumber);

            if (filter.PrimaryOrganizationId == null)
            {
                filter.PrimaryOrganizationId = new Models.Filters.FieldFilters.IntFilter
                {
                    Type = Models.Filters.FieldFilters.IntMatchType.Equals,
                    Values = usersOrganizationMemberships
                };
            }
            else
            {
                // Rejects the filter only when none of the requested organizations is a
                // membership. Partial overlap is kept, and the type is forced to Equals so the
                // trimmed list is matched exactly.
                if (filter.PrimaryOrganizationId.Values.All(id => !usersOrganizationMemberships.Contains(id)))
                {
                    return false;
                }

                filter.PrimaryOrganizationId.Type = Models.Filters.FieldFilters.IntMatchType.Equals;
                filter.PrimaryOrganizationId.Values = filter.PrimaryOrganizationId.Values
                    .Where(usersOrganizationMemberships.Contains).ToList();
            }

            return true;
        }

        /// <summary>
        /// This and the two login-history methods pass straight through to the repository with no
        /// checks or error handling.
        /// </summary>
        public Task<MfaSettings?> GetMfaSettings(int userNumber)
        {
            return _userRepository.GetUserMfaSettings(userNumber);
        }

        public Task UpdateLoginHistoryForUser(string userId, bool wasLoginSuccessful)
        {
            return _userRepository.UpdateLoginHistoryForUser(userId, wasLoginSuccessful);
        }

        public Task ArchiveLoginHistoryAndSetLastLoginDateForUser(string userId)
        {
            return _userRepository.ArchiveLoginHistoryAndSetLastLoginDateForUser(userId);
        }

        /// <summary>
        /// All four lookups run before the condition is checked, so the session and claim queries
        /// happen even when warnings are off. Warnings need the setting on, an active session, and
        /// a whole-number maximum age above 0.
        /// </summary>
        public async Task<(bool IsEnabled, string SessionId, int PasswordExpirationDaysRemaining, bool ShouldWarnUserOfPasswordExpirationCanReset)> GetPasswordExpirationWarningDetails(string userId)
        {
            var maxPasswordAgeInDaysSetting = await _cachedParametersRepository.GetParameterValueAsString(Globals.ApplicationParameter.PasswordMaximumAgeDays);
            var isShouldWarnUserOfPasswordExpirationSettingEnabled = await _cachedParametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.ShouldWarnUserOfPasswordExpiration);
            var sessionId = await _userSessionRepository.GetActiveSessionIdForUser(userId);
            var canResetOwnPassword = await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.User_ResetOwnPassword, userId);
            if (isShouldWarnUserOfPasswordExpirationSettingEnabled 
                && !string.IsNullOrWhiteSpace(sessionId) 
                && int.TryParse(maxPasswordAgeInDaysSetting, out var maxPasswordAgeInDays)
                && maxPasswordAgeInDays > 0)
            {
                var userPasswordAge = await _passwordManager.GetUserPasswordAgeInDays(userId);
                // Days remaining is the maximum age minus the password's current age. For example,
                // 90 and 85 give 5, while 90 and 100 give -10, so a negative value means the
                // password is past its maximum age.
                return new (true, sessionId, maxPasswordAgeInDays - userPasswordAge, canResetOwnPassword);
            }
            
            // The disabled result reports false for the reset flag even when the claim check
            // passed, and an empty session id.
            return new (false, "", 0, false);
        }
    }
}
