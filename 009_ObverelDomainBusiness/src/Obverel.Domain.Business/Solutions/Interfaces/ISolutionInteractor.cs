/*
 * Contract for searching, creating, updating and deleting solutions, each on behalf of an
 * initiating user.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Solutions;

namespace Obverel.Domain.Business.Solutions.Interfaces
{
    public interface ISolutionInteractor
    {
        Task<PagedServiceLayerResponse<ViewSolution>> Search(SolutionRootFilter filter, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSolution>> Create(SolutionBase solution, IUserIds initiatingUser);
        Task<ServiceLayerResponse<ViewSolution>> Update(UpdateSolution solution, IUserIds initiatingUser);
        /// <summary>
        /// Delete takes only the numeric id and returns no payload, while Create and Update return
        /// the resulting solution view.
        /// </summary>
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
