/*
 * Contract for finding the Sla for an issue and an optional severity, and for applying one to an
 * issue.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface ISlaRepository
{
    Task<FindSlaToApplyResult> FindSlaToApply(int issueNbr, int? severityId);

    Task ApplySlaToIssue(int issueNbr, int severityId, int slaId);
}
