/*
 * Declares software asset lookups by int id for companies, license types, titles, registry entries
 * and purchases, plus activation toggling inherited from IActivatable.
 */
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetSoftwareRepository : IActivatable
{
    Task<SoftwareCompany> GetSoftwareCompany(int id);
    Task<SoftwareLicenseType> GetLicenseType(int id);
    Task<SoftwareTitle> GetSoftwareTitle(int id);
    Task<SoftwareRegistry> GetSoftwareRegistry(int id);
    Task<SoftwarePurchase> GetSoftwarePurchase(int id);
}
