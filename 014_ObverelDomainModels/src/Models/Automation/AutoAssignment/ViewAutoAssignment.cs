/*
 * Display form of an assignment: the assigned user and a type string.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Automation.AutoAssignment;

public class ViewAutoAssignment
{
    public ReferencedUser? AssignedTo { get; set; }
    public string? Type { get; set; }
}
