/*
 * Row shape for an auto-assignment query result: the rule id, the target user as id string, number
 * and name, the match counts, a match string and a Prec value.
 */
namespace Obverel.Domain.Models.Automation.AutoAssignment;

public class QueriedAutoAssignment
{
    public int AutoAssignmentsID { get; set; }
    public string? AssignUser { get; set; }
    public int AutoAssignToUserNbr { get; set; }
    public string? AutoAssignToName { get; set; }
    public int MatchCount { get; set; }
    public int PossibleMatches { get; set; }
    public string? MatchString { get; set; }
    public int Prec { get; set; }
}
