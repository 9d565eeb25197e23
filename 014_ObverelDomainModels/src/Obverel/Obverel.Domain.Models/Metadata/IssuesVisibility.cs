/*
 * Pairs a submitter department Iid with an assignee department Iid for issue visibility.
 */
namespace Obverel.Domain.Models.Metadata;

public class IssuesVisibility
{
    public int SubmitterDepartmentIid { get; set; }
    public int AssigneeDepartmentIid { get; set; }
}
