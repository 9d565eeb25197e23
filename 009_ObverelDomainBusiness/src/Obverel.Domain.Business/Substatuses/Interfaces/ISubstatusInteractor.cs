/*
 * Contract for searching, creating, updating and deleting substatuses for an initiating user.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.Substatuses.Interfaces
{
    public interface ISubstatusInteractor
    {
        /// <summary>
        /// Search returns a paged response, unlike the single-item responses of Create and Update,
        /// and Delete returns no payload at all.
        /// </summary>
        Task<PagedServiceLayerResponse<ViewSubstatus>> Search(SubstatusRootFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSubstatus>> Create(CreateSubstatus substatus, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSubstatus>> Update(UpdateSubstatus substatus, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
