/*
 * Declares search, create, update and delete for severities as the initiating user, with paged
 * search, ViewSeverity results for create and update, and delete by id.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.Domain.Business.SLA.Interfaces
{
    public interface ISeverityInteractor
    {
        Task<PagedServiceLayerResponse<ViewSeverity>> Search(SeverityRootFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSeverity>> Create(CreateSeverity severityBase, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSeverity>> Update(UpdateSeverity updateSeverity, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
