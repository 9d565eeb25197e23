/*
 * Issue hub view summary: Id and DisplayName are public fields and the rest are properties,
 * covering order, flags and modification details.
 */
namespace Obverel.Domain.Models.IssueHubViews;

public class ExistingIssueHubView
{
    public Guid Id;
    public string DisplayName;
    public double DisplayOrder { get; set; }
    public bool IsSystem { get; set; }
    public bool IsActive { get; set; }
    public string ModifiedBy { get; set; }
    public int? ModifiedByIid { get; set; }
    public DateTime ModifiedDate { get; set; }
}
