/*
 * Issue type as read: the UpdateIssueType members plus creation and modification audit data, each
 * a name, a user iid and a date, all nullable; Iid mirrors Id.
 */
namespace Obverel.Domain.Models.IssueTypes;

public class ViewIssueType
{
    public int Iid => Id;
    public int Id { get; set; }
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
    public int? IssueFormIid { get; set; }
    public bool TooltipIsAgentOnly { get; set; }
    public string? Tooltip { get; set; }
    public bool? IsActive { get; set; }
    public string? CreatedBy { get; set; }
    public int? CreatedByUserIid { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
