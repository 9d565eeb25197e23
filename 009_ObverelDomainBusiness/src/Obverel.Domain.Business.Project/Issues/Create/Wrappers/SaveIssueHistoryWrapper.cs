/*
 * Collects the interactors that record an issue's history behind one interface: assignment, next
 * action, substatus and audit entries. Every method awaits a single interactor call with the
 * caller's arguments and returns that response unchanged. The wrapper holds no state beyond its
 * four injected references and enforces no order among the history saves.
 */
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.History;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.Business.Issues.Create.Wrappers
{
    public class SaveIssueHistoryWrapper : ISaveIssueHistoryWrapper
    {
        private readonly IIssueAssignmentHistoryInteractor _issueAssignmentHistoryInteractor;
        private readonly IIssueNextActionHistoryInteractor _issueNextActionHistoryInteractor;
        private readonly IIssueSubstatusHistoryInteractor _issueSubstatusHistoryInteractor;
        private readonly IIssueAuditCreateInteractor _issueAuditCreateInteractor;

        /// <summary>
        /// Keeps the injected interactors without checking them. A null interactor surfaces only
        /// when its method is called.
        /// </summary>
        public SaveIssueHistoryWrapper(
            IIssueAssignmentHistoryInteractor issueAssignmentHistoryInteractor,
            IIssueNextActionHistoryInteractor issueNextActionHistoryInteractor,
            IIssueSubstatusHistoryInteractor issueSubstatusHistoryInteractor,
            IIssueAuditCreateInteractor issueAuditCreateInteractor)
        {
            _issueAssignmentHistoryInteractor = issueAssignmentHistoryInteractor;
            _issueNextActionHistoryInteractor = issueNextActionHistoryInteractor;
            _issueSubstatusHistoryInteractor = issueSubstatusHistoryInteractor;
            _issueAuditCreateInteractor = issueAuditCreateInteractor;
        }

        public async Task<ServiceLayerResponse> SaveAssignmentHistory(CreateAssignmentHistory history, IUserIds initiatingUser)
        {
            return await _issueAssignmentHistoryInteractor.SaveAssignmentHistory(history, initiatingUser);
        }

        public async Task<ServiceLayerResponse> SaveNextActionHistory(CreateNextActionHistory history, IUserIds initiatingUser)
        {
            return await _issueNextActionHistoryInteractor.SaveNextActionHistory(history, initiatingUser);
        }

        /// <summary>
        /// Unlike its neighbours, this takes a SubstatusHistory rather than a Create-prefixed
        /// model, and passes it through as it is.
        /// </summary>
        public async Task<ServiceLayerResponse> SaveSubstatusHistory(SubstatusHistory history, IUserIds initiatingUser)
        {
            return await _issueSubstatusHistoryInteractor.SaveSubstatusHistory(history, initiatingUser);
        }

        /// <summary>
        /// oldIssue defaults to null and is forwarded unchanged to CreateIssueAudit. A caller that
        /// omits it leaves any handling of a missing prior issue to the audit interactor. The
        /// context, request and user are likewise passed through without checks.
        /// </summary>
        public async Task<ServiceLayerResponse> SaveAuditHistory(AuditRequestContext context, AuditIssueRequest request, IUserIds initiatingUser, ViewIssue? oldIssue = null)
        {
            return await _issueAuditCreateInteractor.CreateIssueAudit(context, request, initiatingUser, oldIssue);
        }
    }
}
