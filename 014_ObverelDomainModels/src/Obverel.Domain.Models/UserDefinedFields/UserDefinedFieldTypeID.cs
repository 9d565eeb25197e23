/*
 * Field type ids; Unknown is 0, so Text is 1 through MultiSelectList at 10.
 */
namespace Obverel.Domain.Models.UserDefinedFields;

public enum UserDefinedFieldTypeID
{
    Unknown,
    Text,
    LargeText,
    List,
    Date,
    Decimal,
    Number,
    YesNo,
    Hyperlink,
    IssueAssociation,
    MultiSelectList
}
