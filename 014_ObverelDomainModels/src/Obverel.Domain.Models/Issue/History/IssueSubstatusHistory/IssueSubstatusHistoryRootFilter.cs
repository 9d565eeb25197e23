/*
 * Binds the substatus history filter and sort options into the generic root filter type.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class IssueSubstatusHistoryRootFilter : AdvancedRootFilter<IssueSubstatusHistoryFilter, IssueSubstatusHistorySortOptions>
    {
    }
}
