/*
 * Declares asynchronous search, create, update and delete of priorities, each acting for an
 * initiating user; search returns a paged ViewPriority list, and delete answers without a payload.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Priorities;

namespace Obverel.Domain.Business.Priorities.Interfaces;

public interface IPriorityInteractor
{
    Task<PagedServiceLayerResponse<ViewPriority>> Search(PriorityRootFilter filter, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewPriority>> Create(CreatePriority priority, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewPriority>> Update(UpdatePriority priority, IUserIds initiatingUser);
    Task<ServiceLayerResponse> Delete(int priorityId, IUserIds initiatingUser);
}
