/*
 * Paged, sortable issue hub view query whose only condition is on IsActive.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IssueHubViews;

public class IssueHubViewFilter : FilterBase<IssueHubViewSortOptions>
{
    public BooleanFilter IsActive { get; set; }
}
