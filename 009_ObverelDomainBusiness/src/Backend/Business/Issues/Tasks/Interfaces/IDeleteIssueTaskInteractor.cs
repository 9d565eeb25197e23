/*
 * Deletes a task identified by its iid together with its issue's iid, and returns no payload.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Tasks.Interfaces
{
    public interface IDeleteIssueTaskInteractor
    {
        Task<ServiceLayerResponse> Delete(int iid, int issueIid, IUserIds initiatingUser);
    }
}
