/*
 * Contract for reading application settings. Get and GetSiteStyles return bare string dictionaries
 * and take no caller, while license settings need the initiating user and come wrapped in a
 * service response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.Settings.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Settings.Interfaces
{
    public interface ISettingsInteractor
    {
        Task<IReadOnlyDictionary<string, string>> Get();
        Task<ServiceLayerResponse<PublicFeatureState>> GetPublic();
        Task<ServiceLayerResponse<LicenseSettings>> GetLicenseSettings(IUserIds initiatingUser);
        Task<Dictionary<string, string>> GetSiteStyles();
    }
}
