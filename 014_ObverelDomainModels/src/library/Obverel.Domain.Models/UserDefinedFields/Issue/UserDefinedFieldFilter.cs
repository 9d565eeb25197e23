/*
 * Root filter and per-field filters for querying issue user-defined fields. The field filter has
 * one entry for each ViewUserDefinedField member, including both Id and Iid.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue
{
    /// <summary>
    /// Paged root filter that sorts with UserDefinedFieldSortOption.
    /// </summary>
    public class AdvancedUserDefinedFieldRootFilter : AdvancedRootFilter<UserDefinedFieldFilter, UserDefinedFieldSortOption>
    {

    }

    public class UserDefinedFieldFilter : AdvancedFilter<UserDefinedFieldFilter>
    {
        public IntFilter Id { get; set; } = null!;
        public IntFilter Iid { get; set; } = null!;
        public StringFilter Name { get; set; } = null!;
        /// <summary>
        /// Enum members are filtered through EnumFilter typed on their own enum.
        /// </summary>
        public EnumFilter<UdfType> KeyId { get; set; } = null!;
        public BooleanFilter IsPrivate { get; set; } = null!;
        public EnumFilter<UdfFieldWidth> TextDisplayWidth { get; set; } = null!;
        public IntFilter ReferenceNumber { get; set; } = null!;
        
        public ReferencedEntityStringIdFilter CreatedByUser { get; set; } = null!;
        public DateFilter CreatedDate { get; set; } = null!;
        
        public ReferencedEntityStringIdFilter ModifiedByUser { get; set; } = null!;
        public DateFilter ModifiedDate { get; set; } = null!;
        
        public BooleanFilter ShouldDisplayOnSearchForm { get; set; } = null!;

        public StringFilter ToolTip { get; set; } = null!;

        /// <summary>
        /// Filters on the view model's flag for whether any list item has a task group.
        /// </summary>
        public BooleanFilter HasItemWithTaskGroup { get; set; } = null!;
    }
}
