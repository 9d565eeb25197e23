/*
 * Single entry point that closes duplicate issues from one request on behalf of the initiating
 * user.
 */
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.Issues.Close.Interfaces;

public interface ICloseDuplicateIssuesOrchestrator
{
    Task<ServiceLayerResponse> CloseDuplicateIssue(CloseDuplicateIssues data, IUserIds initiatingUser);
}
