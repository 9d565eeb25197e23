/*
 * Contract for saving a CreateIssue request's description and its note as two separate calls, each
 * keyed by the issue's int id and the initiating user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    public interface IIssueNoteSaveInteractor
    {
        Task<ServiceLayerResponse> SaveDescription(int issueIid, CreateIssue request, IUserIds initiatingUser);
        Task<ServiceLayerResponse> SaveNote(int issueIid, CreateIssue request, IUserIds initiatingUser);
    }
}
