using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Template;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Groups;

/// <summary>
/// Provides validation logic for group organization memberships, including repository access for users, organizations, and
/// groups.
/// </summary>
/// <remarks>Inherit from this class to implement custom validation rules related to group and organization
/// membership within the system. The validator uses the provided repositories to retrieve the necessary data for
/// validation. This class is designed to be extended by concrete validators that require access to user, organization,
/// and group data.</remarks>
/// <typeparam name="TModel">The type of model object that will be validated for group organization membership.</typeparam>
public abstract class GroupOrganizationMembershipValidator<TModel>
    : AbstractValidator<TModel>
{
    protected GroupOrganizationMembershipValidator
    (
        IUserRepository userRepository,
        IOrganizationRepository organizationRepository,
        IGroupRepository groupRepository,
        ITemplateRepository templateRepository)
    {
        _userRepository = userRepository;
        _organizationRepository = organizationRepository;
        _groupRepository = groupRepository;
        _templateRepository = templateRepository;
    }

    private readonly IUserRepository _userRepository;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IGroupRepository _groupRepository;
    private readonly ITemplateRepository _templateRepository;

    /// <summary>
    /// Asynchronously retrieves the group with the specified group number. Can return either a group object or null.
    /// </summary>
    protected Task<Models.Group.Group> GetGroup(int groupNbr)
    {
        return _groupRepository.GetByIdAsync(groupNbr);
    }
     
    /// <summary>
    /// Retrieves the collection of organizational memberships for the specified user account.
    /// </summary>
    /// <param name="userNbr">The unique identifier of the user whose organizational memberships are to be retrieved.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains an enumerable of  <see
    /// cref="OrganizationMembership"/> objects representing the organizations that the user is a member of.</returns>
    protected Task<IEnumerable<OrganizationMembership>> GetCurrentOrgs(int userNbr)
    {
        return _userRepository.GetOrganizationMemberships(userNbr);
    }

    /// <summary>
    /// Asynchronously determines whether a member is a valid entity by retrieving and checking the existence of a User,
    /// Group, or Template for the given user number
    /// Returns false if none exist
    /// </summary>
    protected async Task<bool> IsMemberValidEntity(int userNumber)
    {
        bool exists = await _userRepository.GetByNbr(userNumber) != null;

        if (!exists)
        {
            exists = await _groupRepository.GetByIdAsync(userNumber) != null;
        }

        bool isAGroupMemberOrTemplate = exists || await _templateRepository.GetByIidAsync(userNumber) != null;
        return isAGroupMemberOrTemplate;
    }

    /// <summary>
    /// Asynchronously gets the ID of the primary organization associated with individually managed users and Groups
    /// based on the specified user or group number.
    /// </summary>
    /// <remarks>This method first attempts to find a user with the specified number. If no user is found,
    /// it then attempts to find a group, and after that a template, with the same number.</remarks>
    /// <param name="userNumber">The unique identifier of the user, group or template whose primary organization ID is to be retrieved.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the ID of the primary organization if found; otherwise, <see
    /// langword="null"/>.</returns>
    protected async Task<int?> GetMemberPrimaryOrganizationId(int userNumber)
    {
        int? orgId = (await _userRepository.GetByNbr(userNumber))?.PrimaryOrganization?.Id ??
                     (await _groupRepository.GetByIdAsync(userNumber))?.PrimaryOrganizationId ??
                     (await _templateRepository.GetByIidAsync(userNumber))?.PrimaryOrganizationId;
        return orgId;
}

        /// <summary>
        /// Retrieves an organization by its unique group number.
        /// </summary>
        protected Task<Models.Organization.ExistingOrganization?> GetOrg(int groupNumber) {
        return _organizationRepository.GetOrganizationAsync(groupNumber);
    }


}
