/*
 * Request data for creating one list item under the parent field named by
 * ParentUserDefinedFieldIid. Display order, reference number and task group are optional.
 */
#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

public class CreateUdfListItem
{
    public string Name { get; set; } = null!;
    public int ParentUserDefinedFieldIid { get; set; }
    public bool IsActive { get; set; }
    public double? DisplayOrder { get; set; }
    public int? ReferenceNumber { get; set; }
    public int? TaskGroupIid { get; set; }
}
