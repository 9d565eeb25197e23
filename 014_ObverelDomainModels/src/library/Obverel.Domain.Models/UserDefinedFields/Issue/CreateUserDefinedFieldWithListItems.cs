/*
 * Request to create a user-defined field together with its initial list items. Udf must be set,
 * while ListItems may be null.
 */
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using System.Collections.Generic;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue;

public class CreateUserDefinedFieldWithListItems
{
    public UserDefinedFieldBase Udf { get; set; } = null!;
    public IEnumerable<CreateUdfListItem>? ListItems { get; set; }
}
