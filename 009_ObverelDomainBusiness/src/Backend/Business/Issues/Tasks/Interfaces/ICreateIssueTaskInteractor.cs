/*
 * Creates one issue task from a CreateIssueTask on a user's behalf and returns it as a
 * ViewIssueTask.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Tasks;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Tasks.Interfaces
{
    public interface ICreateIssueTaskInteractor
    {
        Task<ServiceLayerResponse<ViewIssueTask>> Create(CreateIssueTask createIssueTask, IUserIds initiatingUser);
    }
}
