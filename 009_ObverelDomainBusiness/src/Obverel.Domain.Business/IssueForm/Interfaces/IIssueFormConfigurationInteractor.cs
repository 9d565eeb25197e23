/*
 * Returns the issue form configuration for one issue type id, on behalf of the initiating user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.Domain.Business.IssueForm.Interfaces;

public interface IIssueFormConfigurationInteractor
{
    Task<ServiceLayerResponse<IssueFormConfiguration>> GetIssueFormConfiguration(int issueTypeIid, IUserIds initiatingUser);
}
