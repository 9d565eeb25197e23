/*
 * Visibility query options; a default instance sets no issue-number filter, uses Status.All, and
 * includes subscriber access.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.Models.Issue.Visibility
{
    public class IssueVisibilityFilter
    {
        public IntFilter? IssueNumber { get; set; } = null;
        public Status Status { get; set; } = Status.All;
        public bool shouldIncludeSubscriberAccess { get; set; } = true;
    }
}
