/*
 * Filter for list user-defined field options by id, value text and display order, sorted with
 * ListUdfOptionSortOptions.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

public class ListUdfOptionFilter : FilterBase<ListUdfOptionSortOptions>
{
    public ListUdfOptionFilter()
    {
    }
    
    /// <summary>
    /// Copies base state through the base copy constructor, then assigns the three field filters,
    /// so the copy starts with the same criteria.
    /// </summary>
    public ListUdfOptionFilter(ListUdfOptionFilter filter)
        : base(filter)
    {
        Id = filter.Id;
        Value = filter.Value;
        DisplayOrder = filter.DisplayOrder;
    }
    
    public IntFilter Id { get; set; } = null!;
    public StringFilter Value { get; set; } = null!;
    public FloatFilter DisplayOrder { get; set; } = null!;
}
