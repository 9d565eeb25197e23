/*
 * Filter for group membership queries that narrows results by user number and sorts with
 * GroupMembershipSortOptions.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

namespace Obverel.Domain.Models.User.Filters
{
    public class GroupMembershipFilter : FilterBase<GroupMembershipSortOptions>
    {
        public IntFilter UserNumber { get; set; } = null!;
    }
}
