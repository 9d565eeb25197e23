/*
 * Contract for recording an audit entry on an issue from an audit request, its request context and
 * the initiating user.
 */
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using System.Data.Common;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    public interface IIssueAuditCreateInteractor
    {
        /// <summary>
        /// oldIssue is optional and defaults to null, so a call may give no prior issue state. The
        /// response carries no payload.
        /// </summary>
        Task<ServiceLayerResponse> CreateIssueAudit(
            AuditRequestContext requestContext,
            AuditIssueRequest request,
            IUserIds initiatingUser,
            ViewIssue oldIssue = null);
    }
}
