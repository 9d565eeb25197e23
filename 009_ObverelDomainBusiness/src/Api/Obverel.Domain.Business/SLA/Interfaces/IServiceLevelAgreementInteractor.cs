/*
 * Declares search, create, update and delete for service level agreements, each run as the
 * initiating user; search returns a page, create and update return a ViewServiceLevelAgreement,
 * and delete takes just an id.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.Business.SLA.Interfaces
{
    public interface IServiceLevelAgreementInteractor
    {
        Task<PagedServiceLayerResponse<ViewServiceLevelAgreement>> Search(ServiceLevelAgreementRootFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewServiceLevelAgreement>> Create(CreateServiceLevelAgreement serviceLevelAgreement, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewServiceLevelAgreement>> Update(UpdateServiceLevelAgreement existingServiceLevelAgreement, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
