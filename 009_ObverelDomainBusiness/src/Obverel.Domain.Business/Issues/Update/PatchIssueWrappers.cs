/*
 * Loads patch-related data from the issue repository. An issue is fetched through a search limited
 * by the initiating user's visibility, so an issue the user may not see comes back as null just
 * like a missing one. A cached variant stores that result under a key tied to both user and issue.
 * UDF definitions are looked up by id only when ids are given.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update;

public class PatchIssueWrappers : IPatchIssueWrappers
{
    private readonly IIssueVisibility _issueVisibility;
    private readonly IIssueRepository _issueRepository;
    private readonly ICacheManager _cacheManager;

    public PatchIssueWrappers(IIssueVisibility issueVisibility, IIssueRepository issueRepository, ICacheManager cacheManager)
    {
        _issueVisibility = issueVisibility;
        _issueRepository = issueRepository;
        _cacheManager = cacheManager;
    }

    public async Task<ViewIssue?> GetIssue(int issueNumber, IUserIds initiatingUser)
    {
        var filter = new AdvancedIssueRootFilter
        {
            Filter = new AdvancedIssueFilter
            {
                IssueNumber = issueNumber
            },
            ReturnAll = true
        };

        // Visibility is resolved from the user's Id, and the search is filtered by it, so results
        // differ between users.
        IssueVisibilitySettings visibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);

        var result = await _issueRepository.Search(filter, visibility);

        // Filtering on the issue number means at most the first match is returned. Null means not
        // found or not visible.
        return result.Items.FirstOrDefault();
    }

    public async Task<ViewIssue?> GetIssueFromCache(int issueNumber, IUserIds initiatingUser)
    {
        // The key includes the user Id as well as the issue number, so one user's
        // visibility-filtered result is never served to another user.
        return await _cacheManager.AddOrRetrieveExistingFromCacheAsync(_cacheManager.GenerateCacheOptions(
            $"IssueOperations_GetIssue_{initiatingUser.Id}_{issueNumber}",
            async () => { return await GetIssue(issueNumber, initiatingUser); },
            null,
            10000));
    }

    public async Task<IEnumerable<UdfDefinition>> GetUdfDefinitions(IEnumerable<int>? udfIds)
    {
        // Null or empty input returns an empty sequence without querying the repository. Note that
        // the input is enumerated here and again by ToList below.
        if (udfIds == null || !udfIds.Any())
        {
            return Enumerable.Empty<UdfDefinition>();
        }

        var filter = new AdvancedUdfDefinitionFilter
        {
            Filter = new UdfDefinitionsFilter
            {
                Iid = udfIds.ToList()
            }
        };

        return await _issueRepository.SearchUdfDefinitions(filter);
    }
}
