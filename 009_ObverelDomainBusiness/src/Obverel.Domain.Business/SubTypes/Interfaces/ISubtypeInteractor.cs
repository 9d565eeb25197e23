/*
 * Contract for managing subtypes for an initiating user.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.Business.Subtypes.Interfaces
{
    public interface ISubtypeInteractor
    {
        Task<ServiceLayerResponse<ViewSubtype>> Create(CreateSubType subtype, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSubtype>> Update(UpdateSubtype subtype, IUserIds initiatingUser);
        /// <summary>
        /// Search and Delete take a SubtypeLevel to pick which level they act on; Create and Update
        /// have no level argument, so any level must travel inside their payload models.
        /// </summary>
        Task<PagedServiceLayerResponse<ViewSubtype>> Search(SubtypeRootFilter filter, SubtypeLevel level, IUserIds initiatingUser);
        Task<ServiceLayerResponse> Delete(int id, SubtypeLevel level, IUserIds initiatingUser);
    }
}
