/*
 * Looks up several issues by their numbers in one repository search, limited by the requesting
 * user's visibility settings, and returns them keyed by issue number. The list of numbers becomes
 * an exact-match filter, and the result is reduced to one issue per number. Any exception is
 * logged and becomes an Error entry on an empty response.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Search;

public class GetIssuesByNumberInteractor(IIssueVisibility issueVisibility, IIssueRepository issueRepository, ILogger<GetIssuesByNumberInteractor> logger)
    : IGetIssuesByNumberInteractor
{
    private readonly IIssueVisibility _issueVisibility = issueVisibility;
    private readonly IIssueRepository _issueRepository = issueRepository;
    private readonly ILogger<GetIssuesByNumberInteractor> _logger = logger;

    public async Task<ServiceLayerResponse<Dictionary<int, ViewIssue>>> GetIssuesByNumber(
        IEnumerable<int> issueNumbers,
        IUserIds initiatingUser)
    {
        try
        {
            // The filter is built before visibility is fetched, so an exception while enumerating
            // issueNumbers is caught below like any other failure.
            var filter = GetRootAdvancedIssueFilter(issueNumbers);
            var visibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);

            var result = await _issueRepository.Search(filter, visibility);
            // ToDictionary throws on duplicate keys, so the results are grouped first and only the
            // first issue per number is kept: results numbered 5, 5, 7 yield keys 5 and 7. Numbers
            // with no matching issue are simply absent.
            var dict = result.Items
                .GroupBy(i => i.IssueNumber)
                .Select(g => g.First())
                .ToDictionary(i => i.IssueNumber);

            return new ServiceLayerResponse<Dictionary<int, ViewIssue>>(dict);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error occurred while retrieving issues by number");
            return new ServiceLayerResponse<Dictionary<int, ViewIssue>>()
                .AddInfo<Error>("Error occurred while retrieving issues by number");
        }
    }

    private static AdvancedIssueRootFilter GetRootAdvancedIssueFilter(IEnumerable<int> issueIds)
    {
        // Every requested number goes into one exact-match value list, with the query operator set
        // to Or.
        var filterInternal = new AdvancedIssueFilter
        {
            Iid = new IntFilter
            {
                Type = IntMatchType.ExactMatch,
                Values = issueIds.ToList()
            },
            QueryOperator = LogicalOperator.Or
        };
        return new AdvancedIssueRootFilter { Filter = filterInternal };
    }
}
