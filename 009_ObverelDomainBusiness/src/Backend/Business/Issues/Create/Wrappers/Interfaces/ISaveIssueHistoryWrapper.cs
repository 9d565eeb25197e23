/*
 * Writes four kinds of issue history: assignment, next action, substatus and audit. Every call
 * takes the initiating user and returns a ServiceLayerResponse with no payload.
 */
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces
{
    public interface ISaveIssueHistoryWrapper
    {
        Task<ServiceLayerResponse> SaveAssignmentHistory(CreateAssignmentHistory history, IUserIds initiatingUser);
        Task<ServiceLayerResponse> SaveNextActionHistory(CreateNextActionHistory history, IUserIds initiatingUser);
        Task<ServiceLayerResponse> SaveSubstatusHistory(SubstatusHistory history, IUserIds initiatingUser);

        /// <summary>
        /// oldIssue defaults to null, so callers with no before-image can omit it. The other
        /// parameters match IIssueAuditCreateInteractor.CreateIssueAudit.
        /// </summary>
        Task<ServiceLayerResponse> SaveAuditHistory(
            AuditRequestContext context,
            AuditIssueRequest request,
            IUserIds initiatingUser,
            ViewIssue oldIssue = null);
    }
}
