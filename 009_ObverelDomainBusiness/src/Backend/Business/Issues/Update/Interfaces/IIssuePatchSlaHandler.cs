using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchSlaHandler
    {
        /// <summary>
        /// Processes the substatus pause rule service level entry for an issue, if applicable, based on the field updates that occurred during a patch
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="fieldUpdates"></param>
        /// <param name="issueBeforePatch"></param>
        /// <returns></returns>
        Task ApplySla(int issueNumber, IList<FieldUpdate> fieldUpdates, ViewIssue issueBeforePatch);
    }
}
