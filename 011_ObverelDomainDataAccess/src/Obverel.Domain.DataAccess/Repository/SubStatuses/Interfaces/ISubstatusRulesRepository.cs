using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.DataAccess.Repository.Substatuses.Interfaces;

/// <summary>
/// This is a batch lookup, so pass all issue numbers at once. Each returned rule carries its issue
/// number, so results can be matched back to issues.
/// </summary>
public interface ISubstatusRulesRepository
{
    /// <summary>
    /// Retrieves the pause rules for the given list of issue numbers based on the substatus of each issue.
    /// </summary>
    /// <param name="issues">A list of issue numbers.</param>
    /// <returns>
    /// A task representing the asynchronous operation. The task result contains a collection of SubstatusPauseRule objects that include the issue number and pause conditions for notifications and SLA.
    /// </returns>
    Task<IEnumerable<SubstatusPauseRule>> GetPauseRulesForIssues(IEnumerable<int> issues);
}
