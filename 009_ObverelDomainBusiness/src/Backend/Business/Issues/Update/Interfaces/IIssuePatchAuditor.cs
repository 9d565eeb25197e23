/*
 * Audits a patch on an issue. It takes the issue number, the field updates and the issue as it
 * stood before the patch, and hasSubstatusRule defaults to false.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchAuditor
    {
        Task<ServiceLayerResponse> AuditIssue(int issueNumber, IList<FieldUpdate> fieldUpdates, ViewIssue issueBeforePatch, IUserIds initiatingUser, bool hasSubstatusRule = false);
    }
}
