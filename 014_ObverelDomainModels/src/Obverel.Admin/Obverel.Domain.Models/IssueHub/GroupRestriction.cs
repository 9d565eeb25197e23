/*
 * Restriction that names a single group by an optional id.
 */
namespace Obverel.Domain.Models.IssueHub;

public class GroupRestriction
{
    public string? GroupId { get; set; }
}
