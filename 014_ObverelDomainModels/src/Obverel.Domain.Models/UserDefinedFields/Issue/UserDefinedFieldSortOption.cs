/*
 * Sort keys for user-defined fields; Id is the zero default.
 */
namespace Obverel.Domain.Models.UserDefinedFields.Issue;

public enum UserDefinedFieldSortOption
{
    Id,
    KeyId,
    Name,
    IsPrivate,
    TextDisplayWidth,
    ReferenceNumber,
    CreatedByUserName,
    CreatedByUserId,
    CreatedByUserIid,
    CreatedDate,
    ModifiedByUserName,
    ModifiedByUserId,
    ModifiedDate,
    ShouldDisplayOnSearchForm,
    ToolTip,
    /// <summary>
    /// Values run in order from 0, so HasItemWithTaskGroup is 15.
    /// </summary>
    HasItemWithTaskGroup
}
