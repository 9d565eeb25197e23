/*
 * Sort keys for UDF list items, covering parent field, task group and audit columns.
 */
namespace Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

public enum UdfListItemSortOption
{
    Iid,
    ParentUserDefinedFieldIid,
    ParentUserDefinedFieldName,
    Name,
    DisplayOrder,
    IsActive,
    ReferenceNumber,
    TaskGroupIid,
    TaskGroupName,
    CreatedByUserName,
    CreatedByUserId,
    CreatedByUserIid,
    CreatedDate,
    ModifiedByUserName,
    ModifiedByUserId,
    ModifiedDate,

    // Names the other parts use for this enum.
    ParentField,
    /// <summary>
    /// ParentField, Hierarchy and DisplayName take their own values 16, 17 and 18, after
    /// ModifiedDate's 15.
    /// </summary>
    Hierarchy,
    DisplayName,
}
