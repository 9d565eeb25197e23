/*
 * Shared base for FluentValidation validators of organization membership changes. It gives
 * subclasses async lookups over the user, group, organization and template repositories. A member
 * number may name a user, a group or a template, so the helpers try each repository in turn.
 * Subclasses call these helpers from rule lambdas registered in their constructors.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Template;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Validators;

public abstract class OrganizationMembershipValidator<TModel> : AbstractValidator<TModel>
{
    private readonly IUserRepository _userRepository;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IGroupRepository _groupRepository;
    private readonly ITemplateRepository _templateRepository;

    protected OrganizationMembershipValidator(IUserRepository userRepository, IOrganizationRepository organizationRepository, IGroupRepository groupRepository, ITemplateRepository templateRepository)
    {
        _userRepository = userRepository;
        _organizationRepository = organizationRepository;
        _groupRepository = groupRepository;
        _templateRepository = templateRepository;
    }

    protected Task<User> GetUser(int userNbr) => _userRepository.GetByNbr(userNbr);

    protected Task<IEnumerable<OrganizationMembership>> GetCurrentOrgs(int userNbr) => _userRepository.GetOrganizationMemberships(userNbr);
    
    /// <summary>
    /// Tries user, then group, then template with the same number; || short-circuits, so a later
    /// repository is queried only when the earlier ones returned null.
    /// </summary>
    protected async Task<bool> IsMemberValidEntity(int userNumber) => 
        await _userRepository.GetByNbr(userNumber) is not null || 
        await _groupRepository.GetByIdAsync(userNumber) is not null || 
        await _templateRepository.GetByIidAsync(userNumber) is not null;

    /// <summary>
    /// Returns the primary organization id of the first user, group or template found. A user found
    /// without a primary organization gives null without checking groups, and a number matching
    /// nothing also gives null.
    /// </summary>
    protected async Task<int?> GetMemberPrimaryOrganizationId(int userNumber) => 
        (await _userRepository.GetByNbr(userNumber)) is { } user ? user.PrimaryOrganization?.Id :
        await _groupRepository.GetByIdAsync(userNumber) is {} group ? group.PrimaryOrganizationId :
        (await _templateRepository.GetByIidAsync(userNumber))?.PrimaryOrganizationId;

    /// <summary>
    /// Queries each repository once with an AnyOf filter over all member ids and returns the ids
    /// that matched, groups first, then users, then templates. An id found in several repositories
    /// can appear more than once.
    /// </summary>
    protected async Task<IEnumerable<int>> GetValidMembershipIds(IEnumerable<UserOrganizationMembership> memberships)
    {
        var memberIds = memberships.Select(x => x.Iid).ToList();

        var groups = await _groupRepository.Get(new GroupFilter
        {
            GroupNumber = new IntFilter
            {
                Type = IntMatchType.AnyOf,
                Values = memberIds
            }
        });
        var groupIds = groups.Select(g => g.GroupNumber);

        var users = await _userRepository.Get(new UserFilter
        {
            UserNumber = new IntFilter
            {
                Type = IntMatchType.AnyOf,
                Values = memberIds
            }
        });
        var userIds = users.Select(u => u.UserNumber);

        var templates = await _templateRepository.Get(new TemplateFilter
        {
            Iid = new IntFilter
            {
                Type = IntMatchType.AnyOf,
                Values = memberIds
            }
        });
        var templateIds = templates.Select(t => t.Iid);

        return groupIds.Concat(userIds).Concat(templateIds);
    }

    /// <summary>
    /// The argument is passed straight through as the organization key.
    /// </summary>
    protected Task<ExistingOrganization> GetOrg(int groupNumber) => _organizationRepository.GetOrganizationAsync(groupNumber);
}
