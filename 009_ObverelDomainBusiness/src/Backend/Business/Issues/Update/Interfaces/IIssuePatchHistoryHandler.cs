using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchHistoryHandler
    {
        /// <summary>
        /// Adds next action history entries to reflect a change to the allowed next actions.
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="fieldUpdates"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task AddNextActionHistory(int issueNumber,
                                  IList<FieldUpdate> fieldUpdates,
                                  IUserIds initiatingUser);

        /// <summary>
        /// Adds substatus history entries to reflect a change to the substatus for the issue.
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="fieldUpdates"></param>
        /// <param name="hasSubstatusRule"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task AddSubstatusHistory(int issueNumber,
                                 IList<FieldUpdate> fieldUpdates,
                                 bool hasSubstatusRule,
                                 IUserIds initiatingUser);
    }
}
