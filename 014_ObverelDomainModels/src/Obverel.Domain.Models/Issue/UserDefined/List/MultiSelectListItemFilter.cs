/*
 * Filter over multi-select list items with one optional field filter for each property, all null
 * by default; the display order is filtered as a float, and sorting uses
 * MultiSelectListItemSortOption.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class MultiSelectListItemFilter : FilterBase<MultiSelectListItemSortOption>
{
    public IntFilter? Id { get; set; } = null;
    public IntFilter? FieldId { get; set; } = null;
    public StringFilter? DisplayName { get; set; } = null;
    public FloatFilter? DisplayOrder { get; set; } = null;
    public IntFilter? EntityId { get; set; } = null;
    public BooleanFilter? IsSelected { get; set; } = null;
}
