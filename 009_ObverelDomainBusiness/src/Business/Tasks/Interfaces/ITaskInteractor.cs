/*
 * Declares paged task search and task creation for an initiating user; implementers must also
 * provide the members inherited from IActiveToggle.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Tasks.Interfaces
{
    public interface ITaskInteractor : IActiveToggle
    {
        Task<PagedServiceLayerResponse<ViewTask>> Search(TaskFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewTask>> Create(TaskBase taskBase, IUserIds initiatingUser);
    }
}
