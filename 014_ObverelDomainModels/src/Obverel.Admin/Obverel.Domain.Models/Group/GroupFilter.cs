/*
 * Field conditions for querying groups. BaseGroupFilter holds conditions on id, name, primary
 * organization and activity for any sort enum. GroupFilter adds conditions on number, flags, audit
 * users and dates, sorted by GroupSortOptions, with paging.
 */
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Group;

public class BaseGroupFilter<TSorts>: Filters.FilterBase<TSorts> where TSorts : Enum
{
    public StringFilter Id { get; set; }
    public StringFilter DisplayName { get; set; }
    public IntFilter PrimaryOrganizationId { get; set; }
    public BooleanFilter IsActive { get; set; }
}

public class GroupFilter : BaseGroupFilter<GroupSortOptions>
{
    public IntFilter GroupNumber { get; set; }
    public BooleanFilter IsAgentOnly { get; set; }
    public BooleanFilter IsRoundRobin { get; set; }
    public IntFilter ModifiedByUserNumber { get; set; }
    public DateFilter ModifiedDate { get; set; }
    public IntFilter CreatedByUserNumber { get; set; }
    public DateFilter CreatedDate { get; set; }
}
