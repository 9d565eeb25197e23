/*
 * Finds the substatus rule that applies to an issue change and applies a substatus to an issue.
 * The change is described either by issue number, user and change flags, or by flags alone with an
 * eventTypeId defaulting to 5.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models.Automation;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ISubstatusRulesRepository
    {
        Task<SubstatusRule> GetApplicableSubstatusRule(int issueNbr, string userId, int? substatus, bool assignmentChanged, bool nextActionChanged, bool isWithNote, bool issueClosed);
        Task<SubstatusRule> GetApplicableSubstatusRule(int newSubStatusId, bool hasAssignedChanged, bool hasNextActionChanged, bool hasNoteBeenAdded, bool submitterIsInitiatingUser, bool submitterOrgIsInitiatingUserOrg, int eventTypeId = 5);
        Task ApplySubstatusRule(int issueNbr, int substatus);
    }
}
