/*
 * Supplies the default asset barcode print settings to users who hold the asset read claim. The
 * user is authorized through the claims authorizer first, then a BarcodePrintSettings is built
 * from two application parameters read through the parameter interactor and wrapped in a
 * ServiceLayerResponse. A failed check gives an Unauthorized info entry instead of data. Any
 * exception is logged and turned into an Error info entry, so callers get a response object rather
 * than an exception.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Assets.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Barcode;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Assets
{
    public class AssetBarcodeSettingsInteractor : IAssetBarcodeSettingsInteractor
    {
        private readonly ILogger<AssetBarcodeSettingsInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly Licensing.Interfaces.IApplicationParameterInteractor _parameterInteractor;

        public AssetBarcodeSettingsInteractor(ILogger<AssetBarcodeSettingsInteractor> logger, IClaimsAuthorizer claimsAuthorizer, Licensing.Interfaces.IApplicationParameterInteractor parameterInteractor)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _parameterInteractor = parameterInteractor;
        }

        public async Task<ServiceLayerResponse<BarcodePrintSettings>> GetDefaultBarcodePrintSettings(IUserIds user)
        {
            try
            {
                // Authorization runs before any parameter is read, so a rejected caller triggers
                // no parameter lookups.
                var userAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.READ_ASSETS, user);
                if (!userAuthorized)
                {
                    return new ServiceLayerResponse<BarcodePrintSettings>()
                        .AddInfo<Unauthorized>("Not authorized to retrieve default barcode print settings.");
                }

                // The reads pass null and false as their fallback values, so an unset barcode type
                // reaches the caller as null and an unset show-text flag as false.
                var defaultSettings = new BarcodePrintSettings
                {
                    BarcodeType = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.ASSET_BARCODE_TYPE, null),
                    ShowText = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.ASSET_BARCODE_SHOW_TEXT, false)
                };

                return new ServiceLayerResponse<BarcodePrintSettings>()
                    .SetData(defaultSettings);
            }
            catch (Exception e)
            {
                // Failures in the authorizer and in the parameter reads both end up here. The
                // caller sees only the generic message, and the exception itself goes to the log.
                _logger.Error(e);
                
                return new ServiceLayerResponse<BarcodePrintSettings>()
                    .AddInfo<Error>("There was a problem retrieving default barcode print settings.");
            }
        }
    }
}
