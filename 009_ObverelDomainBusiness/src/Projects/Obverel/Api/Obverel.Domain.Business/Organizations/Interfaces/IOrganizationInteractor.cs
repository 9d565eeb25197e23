using Obverel.Domain.Business.UserDefinedFields;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Organizations.Interfaces;

/// <summary>
/// Extends IUserDefinedFieldsPermissions, so implementers also supply those permission members next
/// to the organization queries below.
/// </summary>
public interface IOrganizationInteractor : IUserDefinedFieldsPermissions
{
    /// <summary>
    /// Gets an ordered list of possible organizations to select, based off the current user's permission level.
    /// </summary>
    Task<IEnumerable<ComboBoxItem>> GetOrganizationsForFilterableDropdown(
        string partialOrganizationName,
        string submitterUserId,
        string userId
    );

    /// <summary>
    /// Queries organizations that the user is able to see, filtered by a partial organization name, and excludes organization ids. 
    /// Returns a set of ids and names, the unfiltered total, and the filtered total.
    /// </summary>
    Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusions(
        string partialOrganizationName,
        IEnumerable<int> organizationIdsToExclude,
        string userId
    );

    /// <summary>
    /// Returns the definition for udfListId without its options. Fetch those a page at a time with
    /// GetPagedUserDefinedFieldListOptions.
    /// </summary>
    Task<ServiceLayerResponse<UdfDefinition>> GetUserDefinedFieldDefinitionWithoutListOptions(
        int udfListId,
        IUserIds initiatingUser);

    Task<PagedServiceLayerResponse<ListUdfOption>> GetPagedUserDefinedFieldListOptions(
        int udfListId,
        ListUdfOptionFilter filter,
        IUserIds initiatingUser);

    Task<ServiceLayerResponse<IEnumerable<UdfDefinition>>> GetUserDefinedFieldDefinitions(
        IUserIds user);

    /// <summary>
    /// Saves a batch of options for one list in one call and returns options back.
    /// </summary>
    Task<ServiceLayerResponse<IEnumerable<ListUdfOption>>> SaveListUserDefinedFieldOptions(
        int udfListId,
        IEnumerable<ListUdfOption> udfListOptions,
        IUserIds initiatingUser);

    /// <summary>
    /// One option is named by both the list id and the option id. The bool carries the outcome.
    /// </summary>
    Task<ServiceLayerResponse<bool>> DeleteListUserDefinedFieldOption(
        int udfListId,
        int udfListOptionId,
        IUserIds initiatingUser);

    Task<PagedServiceLayerResponse<ExistingOrganization>> Get(OrganizationFilter filter, IUserIds user);

    /// <summary>
    /// GetMembers and GetNonMembers take the same arguments, so a filter that works for one also
    /// fits the other.
    /// </summary>
    Task<PagedServiceLayerResponse<OrganizationMemberListAll>> GetMembers(
        int organizationId,
        UserFilter filter,
        IUserIds user
    );

    Task<PagedServiceLayerResponse<OrganizationMemberListAll>> GetNonMembers(
        int organizationId,
        UserFilter filter,
        IUserIds user
    );
}
