/*
 * Carries the issue number, issue type, submitter and asset ids needed to save an issue's asset
 * links.
 */
namespace Obverel.Domain.Business.Issues.Create.Models;

public class IssueAssetSaveRequest
{
    public int IssueNumber { get; set; }
    public int IssueTypeId { get; set; }
    public IEnumerable<int> AssetIIds { get; set; }
    public string SubmitterId { get; set; }
}
