/*
 * Answers two questions about an issue: whether a user can see it, and whether they are barred
 * from editing it. Visibility filters the single issue number through the issue repository's
 * per-user visibility query. That boolean is handed to the cache manager under a key made of user
 * id, issue number and the distribution-list flag, with a fixed 30-second absolute expiry. The
 * edit restriction combines an organization-level setting with the roles a user or their groups
 * hold on the issue. Only a user with no such role, in an organization that restricts editing,
 * counts as restricted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;

namespace Obverel.Domain.Business.Authorization;

public class IssueAuthorization : IIssueAuthorization
{
    private readonly IIssueRepository _issueRepository;
    private readonly IApplicationParameterInteractor _parameters;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IUserRepository _userRepository;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IIssueTaskRepository _issueTaskRepository;
    private readonly ICacheManager _cacheManager;

    /// <summary>
    /// Cache expiration time in milliseconds
    /// </summary>
    private readonly int _cacheExpirationTimeInMilliseconds = 30000;

    /// <summary>
    /// Every dependency is required; a null argument throws ArgumentNullException at construction.
    /// </summary>
    public IssueAuthorization(
        IIssueRepository issueRepository,
        IApplicationParameterInteractor parameters,
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IUserRepository userRepository,
        IOrganizationRepository organizationRepository,
        IIssueTaskRepository issueTaskRepository,
        ICacheManager cacheManager
    )
    {
        _issueRepository = issueRepository ?? throw new ArgumentNullException(nameof(issueRepository));
        _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
        _applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
        _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
        _organizationRepository = organizationRepository ?? throw new ArgumentNullException(nameof(organizationRepository));
        _issueTaskRepository = issueTaskRepository ?? throw new ArgumentNullException(nameof(issueTaskRepository));
        _cacheManager = cacheManager ?? throw new ArgumentNullException(nameof(cacheManager));
    }

    /// <summary>
    /// With the default of true, visibility through the distribution list counts. The issue claims
    /// authorizer passes false when judging edit rights.
    /// </summary>
    public async Task<bool> CanViewIssue(int issueNbr, string userId, bool includeDistributionList = true)
    {
        return await CanUserViewIssueViaCache(issueNbr, userId, includeDistributionList);
    }

    private async Task<bool> CanUserViewIssueViaCache(int issueNbr, string userId, bool includeDistributionList = true)
    {
        var cacheOptions = GetCacheOptions(issueNbr, userId, includeDistributionList);

        // The cache manager is given the options built below. Each flag value has its own key, so
        // true and false answers for the same user and issue never share an entry.
        return await _cacheManager.AddOrRetrieveExistingFromCacheAsync<bool>(cacheOptions);
    }

    /// <summary>
    /// The expiry is absolute, taken from UtcNow when the entry is created, and there is no sliding
    /// expiry. Example key for user "u1", issue 42, flag true:
    /// "IssueAuthorization_UserHasIssueAccess_u1-42-True_Cached_Result".
    /// </summary>
    private CacheElementGeneratorOptions<Task<bool>> GetCacheOptions(int issueNbr, string userId, bool includeDistributionList)
    {
        return new CacheElementGeneratorOptions<Task<bool>>
        {
            CacheAbsoluteExpirationDateGenerator = () => DateTime.UtcNow.AddMilliseconds(_cacheExpirationTimeInMilliseconds),
            CacheElementGeneratorFunction = async () =>
                await CanUserViewIssue(issueNbr, userId, includeDistributionList),
            CacheItemPriority = System.Runtime.Caching.CacheItemPriority.Default,
            CacheKeyGeneratorFunction = () => $"IssueAuthorization_UserHasIssueAccess_{userId}-{issueNbr}-{includeDistributionList}_Cached_Result",
            CacheSlidingExpirationDateGenerator = null
        };
    }

    /// <summary>
    /// The repository returns the subset of the given numbers the user may see, so the issue is
    /// visible only if its number comes back.
    /// </summary>
    private async Task<bool> CanUserViewIssue(int issueNbr, string userId, bool includeDistributionList = true)
    {
        var visibleIssues = await _issueRepository.FilterIssuesByVisibility(new[] { issueNbr }, userId, includeDistributionList);
        return visibleIssues.Contains(issueNbr);
    }

    /// <summary>
    /// A null OrganizationId becomes 0 through GetValueOrDefault. The role check runs before the
    /// organization query, so both lookups happen on every call. The result is true only when the
    /// organization restricts editing and the user holds no role on the issue.
    /// </summary>
    public async Task<bool> IsUserRestrictedFromEditingIssue(Obverel.Domain.Models.Issue.BasicIssue issue, string userId)
    {
        var user = await _userRepository.GetById(userId);
        var doesUserHaveRoleOnIssues = await DoesUserHaveRoleOnIssue(issue, user);
        var needPermissionToEditIssues = await _organizationRepository.IsUserRestrictedFromEditingIssuesForOrg(userId,
            issue.OrganizationId.GetValueOrDefault());
        return !doesUserHaveRoleOnIssues && needPermissionToEditIssues;
    }

    private async Task<bool> DoesUserHaveRoleOnIssue(Obverel.Domain.Models.Issue.BasicIssue issue, Obverel.Domain.Models.User.User user)
    {
        // Group ids are merged with the user's own number. Union drops duplicates, so being
        // assigned through a group counts the same as a personal assignment.
        var userGroups = (await _userRepository.GetUsersGroups(user.Id)).Select(g => g.GroupIid);
        var userIds = userGroups.Union(new[] { user.UserNumber }).ToList();
        var isSysAdmin = _applicationLicenseInteractor.IsUserSysAdmin(user.Id);
        var hasAdminPermission = _applicationLicenseInteractor.DoesUserHavePermission(user.Id, Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions.UserPermissions.ALLOW_EDIT_PERMISSIONS_ACCESS);
        var isAssignedToIssue = issue.AssignedToIid.HasValue && userIds.Contains(issue.AssignedToIid.Value);
        var isSubmittedByUser = userIds.Contains(issue.SubmittedByIid);
        // The next-action-by role only counts when this application parameter is on; an issue
        // next-actioned to the user is ignored otherwise.
        var useNextActionBy = _parameters.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.SOFTWARE_USE_NEXT_ACTION_BY);
        var isNextActionedToUser = issue.NextActionedToIid.HasValue && userIds.Contains(issue.NextActionedToIid.Value);
        var isEnteredByUser = userIds.Contains(issue.EnteredByIid);
        var canUseWorkflowAndTaskManagement = _parameters.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.ENGINEERED_WORKFLOW_ACTIVE);
        // Open gate-condition tasks count only when the workflow parameter below is on. The query
        // still runs every time, because all values are computed before the return.
        var isUserAssignedToOpenGateConditionTask = await _issueTaskRepository.GetAssignedTasksOnIssue(issue.IssueNumber, user.Id) > 0;

        // Any single role is enough. For example, a user whose group submitted the issue has a
        // role even without admin rights.
        return (isSysAdmin || hasAdminPermission || isAssignedToIssue || isSubmittedByUser ||
                (useNextActionBy && isNextActionedToUser)
                || isEnteredByUser ||
                (canUseWorkflowAndTaskManagement && isUserAssignedToOpenGateConditionTask));
    }
}
