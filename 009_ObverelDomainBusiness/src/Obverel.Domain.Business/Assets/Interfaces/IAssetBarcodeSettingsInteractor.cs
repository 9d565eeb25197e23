/*
 * Declares a contract that returns the default barcode print settings for a given user, wrapped in
 * a service-layer response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Barcode;

namespace Obverel.Domain.Business.Assets.Interfaces {
    public interface IAssetBarcodeSettingsInteractor {
        Task<ServiceLayerResponse<BarcodePrintSettings>> GetDefaultBarcodePrintSettings(IUserIds user);
    }
}
