using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    /// <summary>
    /// Updates substatus history by recalculating the issue duration minutes. This step moves the substatus business rules to the substatus history
    /// table, which is extremely desirable from an audit standpoint. For example, the UI history page reads this value and thus allows users and/or reports
    /// to calculate "minutes spent in the substatus" without recalculating in one use case and breaking the price in another.
    /// </summary>
    public interface ISubstatusHistoryUpdateJobInteractor
    {
        /// <summary>
        /// Process a batch of substatus history rows that are missing issue duration minutes. Improves efficiency over "sweeps"
        /// of the entire database table with numerous queries being taken out on the database. 
        /// 
        /// Assumes the Quartz method execution will call this method on a set interval.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<int> UpdateDurationMinutesAsync(CancellationToken cancellationToken);
    }
}
