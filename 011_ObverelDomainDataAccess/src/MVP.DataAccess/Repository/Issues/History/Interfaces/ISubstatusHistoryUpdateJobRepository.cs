/*
 * Splits a job into two steps: read a batch of substatus duration contexts, then write duration
 * minutes for the given rows.
 */
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;

public interface ISubstatusHistoryUpdateJobRepository
{
    /// <summary>
    /// batchSize is 2000 when the caller leaves it out.
    /// </summary>
    Task<IEnumerable<SubstatusDurationContext>> GetContextForBackdatedHistory(int batchSize = 2000);

    Task SetDurationMinutes(IEnumerable<UpdateSubstatusDurationMinutes> rowsToUpdate);
}
