/*
 * Root filter and per-field filters for querying user-defined field list items. There is one
 * filter for each ViewUdfListItem member except its Id alias, and results sort with
 * UdfListItemSortOption.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

public class AdvancedUdfListItemRootFilter : AdvancedRootFilter<UdfListItemFilter, UdfListItemSortOption>
{
    
}

/// <summary>
/// Passes itself as the type argument of AdvancedFilter.
/// </summary>
public class UdfListItemFilter : AdvancedFilter<UdfListItemFilter>
{
    public IntFilter Iid { get; set; } = null!;
    /// <summary>
    /// The parent field and the task group are matched by int id, and the creating and modifying
    /// users by string id.
    /// </summary>
    public ReferencedEntityIntIdFilter ParentUserDefinedField { get; set; } = null!;
    
    public StringFilter Name { get; set; } = null!;
    public FloatFilter DisplayOrder { get; set; } = null!;
    public IntFilter ReferenceNumber { get; set; } = null!;
    public BooleanFilter IsActive { get; set; } = null!;
    public ReferencedEntityIntIdFilter TaskGroup { get; set; } = null!;
    public ReferencedEntityStringIdFilter CreatedByUser { get; set; } = null!;
    public DateFilter CreatedDate { get; set; } = null!;
    
    public ReferencedEntityStringIdFilter ModifiedByUser { get; set; } = null!;
    public DateFilter ModifiedDate { get; set; } = null!;
}
