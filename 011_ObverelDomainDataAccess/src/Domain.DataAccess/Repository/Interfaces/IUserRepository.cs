using Obverel.Domain.Models;
using Obverel.Domain.Models.Email;
using Obverel.Domain.Models.Licensing;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.Visibility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.Users;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// The existence interfaces are implemented for both int and string keys, so a user can be
    /// checked by number or by string id.
    /// </summary>
    public interface IUserRepository : 
        IExistingActiveEntityRepository<int>, 
        IExistingEntityRepository<int>, 
        IExistingActiveEntityRepository<string>,
        IExistingEntityRepository<string>,
        IUdfDefinitionRetrievalRepository
    {
        Task<UserProfile> GetProfile(string userId);
        Task<IEnumerable<User>> GetAssignableUsers(string query, string initiatingUserId);
        Task<IEnumerable<User>> GetNextActionableUsers(string query, string initiatingUserId);
        /// <summary>
        /// GetUsersGroups has three overloads: a string id returns GroupMember, an int number
        /// returns GroupMembership, and a filter returns a paged GroupMembership result.
        /// </summary>
        Task<IEnumerable<GroupMember>> GetUsersGroups(string userId);
        Task<IEnumerable<GroupMembership>> GetUsersGroups(int userNumber);
        Task<Paged<GroupMembership>> GetUsersGroups(GroupMembershipFilter filter);
        Task AddGroupMembership(int userNumber, IEnumerable<int> groupNumbers, string initiatingUserId);
        /// <summary>
        /// Users have three list-option lookups, while organizations have five.
        /// </summary>
        Task<UserUdfOption> GetUdfListOneOptionById(int id);
        Task<UserUdfOption> GetUdfListTwoOptionById(int id);
        Task<UserUdfOption> GetUdfListThreeOptionById(int id);
        /// <summary>
        /// listNumber selects which UDF list receives the option.
        /// </summary>
        Task<int> SaveUdfListItem(int listNumber, UserUdfOption option, string initiatingUserId);
        Task<Guid?> GetDefaultIssueHubTabIdForUser(string userId);
        Task<string> GetUserPhoto(int userNbr);

        Task<int> UpdateAndSaveAsync(DataAccess.Models.Users.UserPhotoAttachment attachment);
        Task<IEnumerable<int>> GetIdsOfOrganizationsUserIsMemberOf(string userId);
        Task<int> GetCountForPrimaryOrganization(int primaryOrganizationId);
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMemberships(int memberUserNumber);
        /// <summary>
        /// As with organizations, the AsUserAdmin variant keeps the same parameters, and only the
        /// method name chooses it.
        /// </summary>
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSee(int memberUserNumber, string requestingUserId);
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSeeAsUserAdmin(int memberUserNumber, string requestingUserId);
        Task<Paged<OrganizationMemberListAll>> GetOrganizationMembers(int organizationId, UserFilter filter);
        /// <summary>
        /// organizationId is nullable, so this can be called without an organization.
        /// </summary>
        Task<IEnumerable<User>> GetOrganizationMembersForSubmit(int? organizationId, string initiatingUserId, UserFilter filter);
        Task<bool> GetCanViewUsersForOrganizationMembership(string userId, int organizationId);
        Task AddOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);
        Task RemoveOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);
        Task UpdateOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);
        Task RemoveGroupMembership(int userNbr, IEnumerable<int> groups, string initiatingUserId);
        Task<Paged<User>> GetPaged(UserFilter filter);
        /// <summary>
        /// This overload adds a permission filter, an optional context user, and a record type that
        /// defaults to User.
        /// </summary>
        Task<Paged<User>> GetPaged(UserFilter filter, Permission permissionFilter, ContextUser? contextUser = null, RecordType recordType = RecordType.User);
        /// <summary>
        /// permissionFilter defaults to default(Permission), and the same holds for
        /// GetTemplateAsUser.
        /// </summary>
        Task<IEnumerable<User>> Get(UserFilter filter, Permission permissionFilter = default);
        Task<IEnumerable<User>> GetTemplateAsUser(UserFilter filter, Permission permissionFilter = default);
        Task<User> GetById(string id);
        Task<UserInfoForClaimCheck> GetUserInfoForClaimCheck(string id);
        Task<User> GetByNbr(int nbr);
        Task<Paged<OrganizationMemberListAll>> GetNonMembersOfOrganization(int organizationId, UserFilter userFilter);
        /// <summary>
        /// GetUserNumber and GetUserId convert between the two user keys, and both return
        /// non-nullable types.
        /// </summary>
        Task<int> GetUserNumber(string userId);
        Task<string> GetUserId(int userNumber);
        Task<int> CreateUser(CreateUser userToCreate, string actingUserId);
        Task<UserOrganizationAndLocation> GetUsersOrganizationAndLocation(string userId);
        Task UpdateUser(UpdateUser user, string userId);
        Task UpdateLoginAttempts(string userId, int loginAttempts);
        Task UpdatePrimaryOrganization(string userId, int primaryOrganizationId);
        /// <summary>
        /// The old primary organization is nullable because a user may have none before the change.
        /// </summary>
        Task UpdatePrimaryOrganizationMemberships(string userId, int? oldPrimaryOrganizationId, int newPrimaryOrganizationId, string initiatingUserId);
        Task Delete(int userNbr, string initiatingUserId);
        /// <summary>
        /// totpKeyId is nullable, so a status can be set without a key.
        /// </summary>
        Task SetMfaStatus(int userNbr, MfaStatus mfaStatus, Guid? totpKeyId, string initiatingUserId);
        /// <summary>
        /// Settings can be read by user number or by user id.
        /// </summary>
        Task<MfaSettings> GetUserMfaSettings(int userNbr);
        Task<MfaSettings> GetUserMfaSettings(string userId);
        Task EnsureUserHasValidMenuOptions(string userId, string initiatingUser);
        Task UpdateLoginHistoryForUser(string userId, bool wasLoginSuccessful);
        Task ArchiveLoginHistoryAndSetLastLoginDateForUser(string userId);
        /// <summary>
        /// Both fingerprint and expiration are nullable.
        /// </summary>
        Task SetStickyMfa(int userNbr, string? fingerprint, DateTime? expiration, string initiatingUserId);
        Task<UdfDefinition> GetUserDefinedFieldDefinitionWithoutListOptions(int udfId);
        Task<Paged<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId, ListUdfOptionFilter filter);
        Task<IEnumerable<ListUdfOption>> SaveListUserDefinedFieldOptions(int udfListId, IEnumerable<ListUdfOption> udfListOptions, string initiatingUserId);
        /// <summary>
        /// Unlike the organization counterpart, this delete takes an initiating user id.
        /// </summary>
        Task<bool> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId, string initiatingUserId);
        Task<Paged<AgentForCompliance>> GetAgentsForLicenseCompliance(AgentForComplianceFilter filter);
        /// <summary>
        /// Agents are inactivated in a batch by user number.
        /// </summary>
        Task InactivateAgentsForCompliance(IEnumerable<int> userNumbers, string initiatingUserId);
        /// <summary>
        /// Nullable, so a user may have no dismissed version recorded.
        /// </summary>
        Task<string?> GetDismissedVersionNotification(int userNbr);
        Task SetDismissedVersionNotification(int userNbr, string version, string initiatingUserId);
        /// <summary>
        /// Generic over the id type, so the same call can check int numbers or string ids.
        /// </summary>
        Task<bool> DoAllExist<T>(List<T> ids);
        /// <summary>
        /// This takes an int group number, whereas IUserAndGroupTypesRepository.DoesGroupExist
        /// takes a string group id.
        /// </summary>
        Task<bool> DoesGroupExist(int groupNumber);
        /// <summary>
        /// Both iid conversions return nullable values, unlike GetUserNumber and GetUserId.
        /// </summary>
        Task<string?> GetUserIdByIid(int iid);
        Task<int?> GetUserIidById(string id);

        /// <summary>
        /// Used to retrieve the user properties stored in the session (Full name, Organization,
        /// etc.)
        /// </summary>
        /// <param name="userId">String GUID representing the user</param>
        /// <returns>A record holding the user's session properties</returns>
        Task<LoginUserRecord> GetUserPropertiesForSessionStorageAsync(string userId);

        /// <summary>
        /// Retrieves the custom screen/widget settings for the mobile app
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<MobileSessionProperty>> GetMobileCustomScreenSettingsAsync();

        /// <summary>
        /// Retrieves the special functions labels. There is no public record for the
        /// special_function table, thus this is not merely a GetAll()
        /// </summary>
        /// <returns>Enumerable of the data returned.</returns>
        Task<IEnumerable<SpecialFunctionLabels>> GetSpecialFunctionLabelsAsync();

        /// <summary>
        /// Send an email for a locked out user.
        /// </summary>
        /// <param name="userId">The user locked out</param>
        /// <param name="reason">Why the user was locked out</param>
        /// <returns>An awaitable task that sends the email</returns>
        Task SendLockoutEmailAsync(string userId, string reason);

        /// <summary>
        /// Sanity checks the current users permissions.
        /// </summary>
        /// <returns>Any errors found. Empty string is permission check was successful.</returns>
        Task<string> TestObverelUserPermissions();

        /// <summary>
        /// Migrates the users from the specified SQL domain to the active
        /// authentication method. If currently using Active
        /// Directory, run this when the authentication provider is set to Active Directory,
        /// otherwise, an exception will occur.
        /// </summary>
        /// <param name="domain">The domain to migrate</param>
        /// <param name="initiatingUserId">User making the change</param>
        Task MigrateUsersFromActiveDirectory(string domain, string initiatingUserId);

        /// <summary>
        /// Merges any users with the same argument name and last name.
        /// </summary>
        /// <param name="userSpecificationSet">User Information being checked for duplicates</param>
        /// <param name="authenticationProviderType">The authentication type see
        /// <see cref="Globals.AuthenticationTypeOptions"/> for both possible values.</param>
        Task MergeUsersInBatch(UserSpecificationSet userSpecificationSet, string authenticationProviderType);

        /// <summary>
        /// Retrieves user properties for session storage by provider user key (ie. Claim ID)
        /// </summary>
        /// <param name="userId">The unique claim identifier to check in the security provider map table stored in the database.</param>
        /// <returns>Record containing the security provider key, authentication type, and the GUID of the matching user id</returns>
        Task<LoginUserRecord> RetrieveUserPropertiesForUserIdAsync(string userId);

        /// <summary>
        /// Gets the I<i>Obverel</i> Display Name from the user data.
        /// </summary>
        /// <param name="userNumber">User to retrieve</param>
        /// <returns>The display name or null if not found</returns>
        Task<string?> GetDisplayName(int userNumber);

        /// <summary>
        /// Updates all users display name's with the format
        /// Firstname LastName.
        /// </summary>
        /// <returns></returns>
        Task UpdateAllUserDisplayNames(string initiatingUserId);
    }
}
