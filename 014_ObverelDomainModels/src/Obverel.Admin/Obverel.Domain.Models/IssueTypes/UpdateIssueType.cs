/*
 * Issue type changes; Iid mirrors Id, and the nullable members may be left null.
 */
namespace Obverel.Domain.Models.IssueTypes;

public class UpdateIssueType
{
    public int Iid => Id;
    public int Id { get; set; }
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
    public int? IssueFormIid { get; set; }
    public bool TooltipIsAgentOnly { get; set; }
    public string? Tooltip { get; set; }
    public bool? IsActive { get; set; }
}
