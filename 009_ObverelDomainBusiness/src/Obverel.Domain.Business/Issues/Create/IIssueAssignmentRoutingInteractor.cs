/*
 * Chooses the user to assign to a new issue from the CreateIssue request and the initiating user,
 * and returns that user as a ReferencedUser.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.User;
namespace Obverel.Domain.Business.Issues.Create;

public interface IIssueAssignmentRoutingInteractor
{
    Task<ServiceLayerResponse<ReferencedUser>> GetUserToAssign(CreateIssue request, IUserIds initiatingUser);
}
