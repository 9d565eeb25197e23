/*
 * Declares the auto-assignment check, which turns AutoAssignmentsChkParams into a
 * ViewAutoAssignment, plus the activation toggle inherited from IActivatable.
 */
using Obverel.Domain.Models.Automation.AutoAssignment;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.AutoAssignment.Interfaces;

public interface IAutoAssignmentRepository : IActivatable
{
    Task<ViewAutoAssignment> CheckAutoAssignment(AutoAssignmentsChkParams parameters);
}
