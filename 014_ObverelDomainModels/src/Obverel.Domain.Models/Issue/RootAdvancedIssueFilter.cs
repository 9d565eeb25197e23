/*
 * Binds the generic root filter to the issue filter and sort option types.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Issue;

public class RootAdvancedIssueFilter : AdvancedRootFilter<AdvancedIssueFilter, AdvancedIssueSortOptions>
{
}
