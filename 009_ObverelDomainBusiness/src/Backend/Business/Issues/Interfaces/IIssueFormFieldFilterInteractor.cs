using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Permissions;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    /// <summary>
    /// This interface is purposed to encode the business rule for whether a user can view a field on an issue's details, depending on their detailed version (if one exists)
    /// for the issue.
    /// </summary>
    public interface IIssueFormFieldFilterInteractor
    {
        /// <summary>
        /// Removes the fields the current user may not view from each issue, given the issues' form permissions and the user's permissions.
        /// </summary>
        /// <param name="issues"></param>
        /// <param name="issueForms"></param>
        /// <param name="defaultForm"></param>
        /// <param name="userPermissions"></param>
        /// <returns></returns>
        IEnumerable<ViewIssue> RemoveHiddenFields(IEnumerable<ViewIssue> issues, IList<ViewIssueForm> issueForms,
                                                  ViewIssueForm defaultForm, Permission userPermissions);
    }
}
