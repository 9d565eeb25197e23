/*
 * Declares search, create, update and delete for issue types, a count of parent issues to check
 * before deleting, and the inherited active-status toggle.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueTypes;
namespace Obverel.Domain.Business.IssueTypes.Interfaces;

public interface IIssueTypeInteractor : IActiveToggle
{
    /// <summary>
    /// Returns an integer count for the same id that Delete takes, so callers can consult it ahead
    /// of deletion.
    /// </summary>
    Task<ServiceLayerResponse<int>> GetParentIssueCountBeforeDelete(int issueTypeId, IUserIds initiatingUser);

    Task<PagedServiceLayerResponse<ViewIssueType>> Search(IssueTypeRootFilter filter, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewIssueType>> Create(CreateIssueType issueType, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewIssueType>> Update(UpdateIssueType issueType, IUserIds initiatingUser);

    Task<ServiceLayerResponse> Delete(int issueTypeId, IUserIds initiatingUser);
}
