/*
 * Runs the Google asset import described by the request on behalf of the initiating user,
 * returning a service-layer response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Models = Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Assets.Google.Interfaces
{
    public interface IGoogleWorkspaceInteractor
    {
        Task<ServiceLayerResponse> Import(GoogleAssetImportRequest request, IUserIds initiatingUser);
    }
}
