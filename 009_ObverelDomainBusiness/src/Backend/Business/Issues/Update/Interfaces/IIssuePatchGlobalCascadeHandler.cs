using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchGlobalCascadeHandler
    {
        /// <summary>
        /// Executes a cascade of patch requests based on the global issue type cascade settings. This may result in updates to linked issues' details.
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="fieldUpdates"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task ApplyGlobalIssueCascade(int issueNumber, 
                                     IList<FieldUpdate> fieldUpdates,
                                     IUserIds initiatingUser);
    }
}
