/*
 * Declares one paged search over task group items, filtered by TaskGroupItemFilter and run for the
 * initiating user.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Tasks.Interfaces
{
    public interface ITaskGroupItemsInteractor
    {
        Task<PagedServiceLayerResponse<TaskGroupItem>> Search(TaskGroupItemFilter filter, IUserIds initiatingUser);
    }
}
