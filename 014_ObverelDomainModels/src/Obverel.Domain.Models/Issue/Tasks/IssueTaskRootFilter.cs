/*
 * Binds the issue task filter and sort options into the generic root filter type.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Issue.Tasks
{
    public class IssueTaskRootFilter : AdvancedRootFilter<IssueTaskFilter, IssueTaskSortOptions>
    {
    }
}
