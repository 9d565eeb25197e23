/*
 * Contract for creating an issue from a CreateIssue request on behalf of the initiating user,
 * returning the created issue as a ViewIssue.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{

    public interface IIssueCreateOrchestrator
    {
        Task<ServiceLayerResponse<ViewIssue>> CreateIssue(CreateIssue request, IUserIds initiatingUser);
    }
}
