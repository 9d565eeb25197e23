/*
 * Filter over list items with one optional field filter for each listed property, all null by
 * default; the sort choices come from the ListItemSortOption type that is passed to FilterBase.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class ListItemFilter : FilterBase<ListItemSortOption>
{
    public IntFilter? Id { get; set; } = null;
    public IntFilter? FieldId { get; set; } = null;
    public StringFilter? DisplayName { get; set; } = null;
    public IntFilter? DisplayOrder { get; set; } = null;
    public BooleanFilter? Active { get; set; } = null;
    public IntFilter? ReferenceNumber { get; set; } = null;
    public StringFilter? CreatedBy { get; set; } = null;
    public StringFilter? ModifiedBy { get; set; } = null;
}
