/*
 * Sends notifications after an issue patch, given the issue number and the list of modified field
 * paths.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchNotifier
    {
        /// <summary>
        /// noteId is nullable and may be null. The method returns a bare Task with no result value,
        /// and the token lets the caller cancel.
        /// </summary>
        Task SendNotifications(int issueNumber,
                               int? noteId,
                               List<PatchIssueFieldPaths> modifiedFields,
                               IUserIds initiatingUser,
                               CancellationToken cancellationToken);
    }
}
