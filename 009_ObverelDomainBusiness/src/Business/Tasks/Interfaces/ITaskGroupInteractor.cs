/*
 * Declares the task-group operations: paged search by filter, create, update and delete by integer
 * id, each taking the initiating user. It also inherits IEntityDependencies with int as its type
 * argument, matching the integer id Delete takes.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks.TaskGroups;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Tasks.Interfaces
{
    public interface ITaskGroupInteractor:IEntityDependencies<int>
    {
        Task<PagedServiceLayerResponse<ViewTaskGroup>> Search(AdvancedTaskGroupFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewTaskGroup>> Create(CreateTaskGroup taskGroup, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewTaskGroup>> Update(UpdateTaskGroup taskGroup, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
