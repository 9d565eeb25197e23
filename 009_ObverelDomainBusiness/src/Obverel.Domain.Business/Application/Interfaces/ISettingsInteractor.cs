/*
 * Reports the application's feature state inside a service-layer response.
 */
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Application
{
    public interface ISettingsInteractor
    {
        Task<ServiceLayerResponse<ApplicationFeatureState>> GetFeatureState();
    }
}
