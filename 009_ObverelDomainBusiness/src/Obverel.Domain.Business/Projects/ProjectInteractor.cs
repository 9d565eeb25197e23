/*
 * Builds project queries limited to what the caller may see. Search and
 * GetProjectIdsAvailableToUser both pass the caller through GenerateProjectVisibilityFilter, which
 * tests claims in a fixed order and returns a filter tree for the project repository. The caller's
 * group memberships and primary organization feed that tree. Search also applies default paging,
 * validation and a view claim before searching. The id lookup logs any error and yields an empty
 * list instead.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Projects.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Groups.GroupsMembers.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Projects;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Projects
{
    public class ProjectInteractor : IProjectInteractor
    {
        private readonly ILogger<ProjectInteractor> _logger;
        private readonly IValidator<ProjectFilter> _projectFilterValidator;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IProjectRepository _projectRepository;
        private readonly IGroupsMembersRepository _groupsMembersRepository;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IUserIdsFactory _userIdsFactory;

        public ProjectInteractor(ILogger<ProjectInteractor> logger,
            IValidator<ProjectFilter> projectFilterValidator,
            IApplicationParameterInteractor parameterInteractor,
            IClaimsAuthorizer claimsAuthorizer,
            IProjectRepository projectRepository,
            IGroupsMembersRepository groupsMembersRepository,
            IOrganizationRepository organizationRepository,
            IUserIdsFactory userIdsFactory)
        {
            _logger = logger;
            _projectFilterValidator = projectFilterValidator;
            _parameterInteractor = parameterInteractor;
            _claimsAuthorizer = claimsAuthorizer;
            _projectRepository = projectRepository;
            _groupsMembersRepository = groupsMembersRepository;
            _organizationRepository = organizationRepository;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Returns a paged response rather than throwing: a missing View_Projects claim or any
        /// exception leaves the response without data and carries a message instead, and a failed
        /// validation reaches the final return with whatever validation recorded.
        /// </summary>
        public async Task<PagedServiceLayerResponse<ViewProject>> Search(ProjectFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewProject>();

            try
            {
                // Paging defaults are applied before validation, so the validator sees the
                // filled-in paging; the page size is read as an integer from the PageListSize
                // application parameter.
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                await response.AddValidationAsync(_projectFilterValidator, filter);

                // Authorization is checked only after validation succeeds, so an invalid filter is
                // reported even for an unauthorized caller.
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.View_Projects,
                            initiatingUser))
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to view Projects");
                    }

                    // The caller's filter and the visibility filter go to the repository
                    // separately, and the visibility filter narrows the results to projects this
                    // user may see.
                    ProjectVisibilityFilter entityVisibilityFilter = await GenerateProjectVisibilityFilter(initiatingUser);
                    var searchResult = await _projectRepository.Search(filter, entityVisibilityFilter);

                    // Paging information is built from the repository's TotalItems rather than
                    // from the returned items, so it can count matches beyond this page.
                    return response.SetData(searchResult.Items)
                        .AddPagingInformation(searchResult.TotalItems, filter);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, the visibility lookups included, are logged here and
                // become an Error info on the same response instead of propagating.
                _logger.Error("A problem occurred while viewing Projects", ex);

                response.AddInfo<Models.Error>("A problem occurred while viewing Projects");
            }

            return response;
        }

        /// <summary>
        /// The IUserIds test runs first. A ReferencedEntityStringId is converted to user ids, and
        /// any other type, null included, yields an empty list.
        /// </summary>
        public async Task<IEnumerable<int>> GetProjectIdsAvailableToUser<T>(T initiatingUser)
        {
            var userIds = initiatingUser as IUserIds;
            if (userIds != null)
            {
                return await BuildFilterAndSearchForProjectIds(userIds);
            }

            var referencedEntityStringId = initiatingUser as ReferencedEntityStringId;
            if (referencedEntityStringId != null)
            {
                // A null Iid becomes 0 through GetValueOrDefault before the factory sees it.
                return await BuildFilterAndSearchForProjectIds(_userIdsFactory.Create(referencedEntityStringId.Iid.GetValueOrDefault()));
            }
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// Searches with an advanced filter that sets no criteria, so only the visibility filter
        /// restricts the results, and keeps just the project Ids. On failure it logs and returns an
        /// empty list, so callers cannot tell an error from a user with no visible projects.
        /// </summary>
        private async Task<IEnumerable<int>> BuildFilterAndSearchForProjectIds(IUserIds initiatingUser)
        {
            try
            {
                var filter = new Models.Projects.AdvancedProjectRootFilter { Filter = new AdvancedProjectFilter() };
                var entityVisibilityFilter = await GenerateProjectVisibilityFilter(initiatingUser);

                return (await _projectRepository.Search(filter, entityVisibilityFilter)).Items.Select(p => p.Id);
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while getting Project Ids available to User", ex);
            }

            return new List<int>();
        }

        /// <summary>
        /// Claims are tested in a fixed order and the first that passes decides the filter.
        /// System_Configuration returns an empty filter before any membership or organization
        /// lookup runs.
        /// </summary>
        private async Task<ProjectVisibilityFilter> GenerateProjectVisibilityFilter(IUserIds initiatingUser)
        {
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.System_Configuration, initiatingUser))
            {
                return new ProjectVisibilityFilter();
            }

            var membershipList =
                (await GetUsersGroupMembershipIds(initiatingUser.Id)).ToList();
            // The member list mixes the user's group Iids with the user's own Iid, so either can
            // match ProjectMemberIids; for groups 4 and 7 and user Iid 12 it is [4, 7, 12].
            membershipList.Add(initiatingUser.Iid);

            // The primary organization is found by an exact match on the string user Id.
            var primaryOrganization = await _organizationRepository.GetPrimaryForUser(new UserFilter
            {
                UserId = new StringFilter { Type = Models.Filters.FieldFilters.StringMatchType.Equal_To, Values = [initiatingUser.Id] }
            });
            var primaryOrgId = primaryOrganization.Id;

            // With View_Organizational_Projects, a project passes the IsOpen test or the nested
            // And branch, which needs the primary organization, a listed member Iid and this user
            // as manager all at once.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.View_Organizational_Projects, initiatingUser))
            {
                return new ProjectVisibilityFilter
                {
                    QueryOperator = Models.Filters.LogicalOperator.Or,
                    IsOpen = new BooleanFilter { Type = Models.Filters.FieldFilters.BooleanMatchType.Equal_To },
                    NestedFilters =
                    [
                        new ProjectVisibilityFilter
                        {
                            QueryOperator = Models.Filters.LogicalOperator.And,
                            OrganizationIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [primaryOrgId] },
                            ProjectMemberIids = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = membershipList },
                            ManagerIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [initiatingUser.Iid] }
                        }
                    ]
                };
            }

            // With View_Group_Projects, the And branch needs a member match and this user as
            // manager, plus an inner Or: the project is not exclusive to members, or it belongs to
            // the primary organization.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.View_Group_Projects, initiatingUser))
            {
                return new ProjectVisibilityFilter
                {
                    QueryOperator = Models.Filters.LogicalOperator.Or,
                    IsOpen = new BooleanFilter { Type = Models.Filters.FieldFilters.BooleanMatchType.Equal_To },
                    NestedFilters =
                    [
                        new ProjectVisibilityFilter
                        {
                            QueryOperator = Models.Filters.LogicalOperator.And,
                            NestedFilters =
                            [
                                new ProjectVisibilityFilter
                                {
                                    QueryOperator = Models.Filters.LogicalOperator.Or,
                                    IsExclusiveToProjectMembers = new BooleanFilter { Type = Models.Filters.FieldFilters.BooleanMatchType.Not_Equal_To },
                                    OrganizationIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [primaryOrgId] },
                                }
                            ],
                            ProjectMemberIids = new IntFilter
                                {
                                    Type = Models.Filters.FieldFilters.IntMatchType.Equal_To,
                                    Values = membershipList
                                },
                            ManagerIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [initiatingUser.Iid] }
                        }
                    ]
                };
            }

            // View_Private_Projects drops the organization test: besides IsOpen, the And branch
            // needs the project not to be exclusive to members, a member Iid match and this user
            // as manager.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.View_Private_Projects, initiatingUser))
            {
                return new ProjectVisibilityFilter
                {
                    QueryOperator = Models.Filters.LogicalOperator.Or,
                    IsOpen = new BooleanFilter { Type = Models.Filters.FieldFilters.BooleanMatchType.Equal_To },
                    NestedFilters =
                    [
                        new ProjectVisibilityFilter
                        {
                            QueryOperator = Models.Filters.LogicalOperator.And,
                            IsExclusiveToProjectMembers = new BooleanFilter { Type = Models.Filters.FieldFilters.BooleanMatchType.Not_Equal_To },
                            ProjectMemberIids = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = membershipList },
                            ManagerIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [initiatingUser.Iid] }
                        }
                    ]
                };
            }

            // With none of the view claims the filter is a plain Or: a project is visible when a
            // member Iid matches or this user manages it.
            return new ProjectVisibilityFilter
            {
                QueryOperator = Models.Filters.LogicalOperator.Or,
                ProjectMemberIids = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = membershipList },
                ManagerIid = new IntFilter { Type = Models.Filters.FieldFilters.IntMatchType.Equal_To, Values = [initiatingUser.Iid] }
            };
        }

        /// <summary>
        /// Maps each membership row to its GroupIid. GenerateProjectVisibilityFilter calls ToList
        /// on the result before adding the user's Iid.
        /// </summary>
        private async Task<IEnumerable<int>> GetUsersGroupMembershipIds(string userId)
        {
            var groupsMembers =
                await _groupsMembersRepository.GetUsersGroupMemberships(userId);
            return groupsMembers.Select(g => g.GroupIid);
        }
    }
}
