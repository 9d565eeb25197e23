/*
 * Declares search, create, update and delete for service levels as the initiating user; create
 * takes the base model, update takes an UpdateServiceLevel, and delete works by id.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevels;

namespace Obverel.Domain.Business.SLA.Interfaces
{
    public interface IServiceLevelInteractor
    {
        Task<PagedServiceLayerResponse<ViewServiceLevel>> Search(ServiceLevelRootFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewServiceLevel>> Create(ServiceLevelBase serviceLevel, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewServiceLevel>> Update(UpdateServiceLevel serviceLevel, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
