/*
 * Declares the asynchronous user-service contract and extends IUserDefinedFieldsPermissions, so
 * any implementer must also supply that interface's members. Callers name users in three ways: a
 * string user ID, an int user number, or an IUserIds for the initiating user. Many results come
 * wrapped in ServiceLayerResponse or PagedServiceLayerResponse, while others return bare models,
 * nullable values, booleans, counts or nothing.
 */
using Obverel.Domain.Business.UserDefinedFields;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Users.Interfaces;

public interface IUserInteractor : IUserDefinedFieldsPermissions
{
    /// <summary>
    /// GetById wraps its User in a ServiceLayerResponse, while GetUser returns the User itself.
    /// </summary>
    Task<ServiceLayerResponse<User>> GetById(string userId);
    Task<User> GetUser(string userId);
    Task<IEnumerable<User>> RetrieveAssignableUsers(string query, string userId);
    Task<IEnumerable<User>> RetrieveNextActionableUsers(string query, string userId);
    /// <summary>
    /// Both emails are nullable, and a separate flag reports whether any property changed.
    /// </summary>
    Task OnProfileChange(string userId, string? oldEmail, string? newEmail, bool hasPropertyChanged, string initiatingUser);
    Task<SaveUdfListItemResult> SaveUdfListItem(int listNumber, int id, string name, double displayOrder, IUserIds initiatingUser);
    Task<bool> CanUserAdministerUsersInOrganization(string initiatingUserId, int organizationIdOfTargetUser);
    Task<int> GetCountForPrimaryOrganization(int primaryOrganizationId);
    
    Task<ServiceLayerResponse<UdfDefinition>> GetUserDefinedFieldDefinitionWithoutListOptions(int udfListId, IUserIds initiatingUser);
    Task<PagedServiceLayerResponse<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId, ListUdfOptionFilter filter, IUserIds initiatingUser);
    Task<ServiceLayerResponse<IEnumerable<UdfDefinition>>> GetUserDefinedUserFieldDefinitions(IUserIds user);
    Task<ServiceLayerResponse<IEnumerable<ListUdfOption>>> SaveListUserDefinedFieldOptions(int udfListId, IEnumerable<ListUdfOption> udfListOptions, IUserIds initiatingUser);
    Task<ServiceLayerResponse<bool>> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId, IUserIds initiatingUser);
    /// <summary>
    /// This overload adds a Permission argument; the overload below takes only the filter and the
    /// user.
    /// </summary>
    Task<PagedServiceLayerResponse<User>> GetPaged(UserFilter filter, Permission permission, IUserIds user);
    Task<PagedServiceLayerResponse<User>> GetPagedApiUsers(UserFilter filter, IUserIds user);
    
    Task<PagedServiceLayerResponse<User>> GetPaged(UserFilter filter, IUserIds user);
    Task<ServiceLayerResponse<IEnumerable<User>>> Get(UserFilter filter, IUserIds user);
    /// <summary>
    /// This Get overload takes its Permission under the name hasAnyPermissions.
    /// </summary>
    Task<ServiceLayerResponse<IEnumerable<User>>> Get(UserFilter filter, Permission hasAnyPermissions, IUserIds user);
    Task<IEnumerable<ComboBoxItem>> GetOrganizationMembersForSubmit(int? organizationId, string userId, string searchText);
    Task<ExistingOrganization?> GetPrimaryOrganizationForUser(string userId);
    Task<UserOrganizationAndLocation?> GetOrganizationAndLocationIdAndName(string userId);
    Task<ServiceLayerResponse<User>> Create(CreateUser userToCreate, IUserIds user);
    Task<ServiceLayerResponse<User>> Update(UpdateUser userToUpdate, IUserIds user);
    /// <summary>
    /// Unlike Create and Update, Delete takes an int user number and a string initiating user ID
    /// rather than IUserIds.
    /// </summary>
    Task<ServiceLayerResponse<int>> Delete(int userNbr, string initiatingUserId);
    Task<MfaSettings?> GetMfaSettings(int userNumber);
    Task UpdateLoginHistoryForUser(string userId, bool wasLoginSuccessful);
    Task ArchiveLoginHistoryAndSetLastLoginDateForUser(string userId);
    /// <summary>
    /// The result is a named tuple with four elements, so no separate model type is needed.
    /// </summary>
    Task<(bool IsEnabled, string SessionId, int PasswordExpirationDaysRemaining, bool ShouldWarnUserOfPasswordExpirationCanReset)>
        GetPasswordExpirationWarningDetails(string userId);
}
