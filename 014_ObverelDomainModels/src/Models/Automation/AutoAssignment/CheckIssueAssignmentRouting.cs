/*
 * Pairs an assigned user with the AutoAssignmentsChkParams values to check.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Automation.AutoAssignment;

public class CheckIssueAssignmentRouting
{
    public ReferencedUser? AssignedTo { get; set; }
    public AutoAssignmentsChkParams? FieldsToCheck { get; set; }
}
