/*
 * Binds the next-action history filter and sort options into the generic root filter type.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Issue.History.IssueNextActionHistory
{
    public class IssueNextActionHistoryRootFilter : AdvancedRootFilter<IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>
    {
    }
}
