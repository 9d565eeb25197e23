/*
 * Fields shared by new and stored list items: owning field, display name and order, reference
 * number, active flag and task group.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class ListItemBase
{
    public int FieldId { get; set; }
    public string? DisplayName { get; set; }
    public double? DisplayOrder { get; set; }
    public int? ReferenceNumber { get; set; }
    public bool Active { get; set; }
    public int? TaskGroupIid { get; set; }
}
