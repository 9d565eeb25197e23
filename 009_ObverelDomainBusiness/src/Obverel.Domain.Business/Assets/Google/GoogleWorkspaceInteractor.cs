/*
 * Runs an authorized import of Google Workspace devices into asset audit records. Import checks
 * the IMPORT_ASSETS claim and then fetches ChromeOS devices and mobile devices, in that order,
 * through the API wrapper, each only when requested. Each successful device list is mapped to
 * AssetAudit entries, which are saved one at a time. Messages from both fetches are merged into
 * one response, and because the wrapper reports failures instead of throwing, a failed ChromeOS
 * fetch still lets the mobile import run.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Assets.Google.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AssetManagement;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Assets.Google
{
    public class GoogleWorkspaceInteractor : IGoogleWorkspaceInteractor
    {
        private readonly IGoogleWorkspaceApiWrapper _googleWorkspaceApiWrapper;
        private readonly IAssetAuditRepository _assetAuditRepository;
        private readonly IMapper _autoMapper;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<GoogleWorkspaceInteractor> _logger;

        public GoogleWorkspaceInteractor(IGoogleWorkspaceApiWrapper googleWorkspaceApiWrapper, IAssetAuditRepository assetAuditRepository, IMapper autoMapper, IClaimsAuthorizer claimsAuthorizer, ILogger<GoogleWorkspaceInteractor> logger)
        {
            _googleWorkspaceApiWrapper = googleWorkspaceApiWrapper;
            _assetAuditRepository = assetAuditRepository;
            _autoMapper = autoMapper;
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
        }

        /// <summary>
        /// If the claim check fails, this returns Unauthorized without contacting Google. With both
        /// flags false, an authorized call returns an empty response.
        /// </summary>
        public async Task<ServiceLayerResponse> Import(GoogleAssetImportRequest request, IUserIds initiatingUser)
        {
            try
            {
                var response = new ServiceLayerResponse();

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IMPORT_ASSETS, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User does not have permission to import assets.");
                }

                if (request.ImportChromeDevices)
                {
                    var result = await ImportChromeDevices(request.ProviderId, initiatingUser.Id, request.OldestSyncDate);
                    // Only the information messages are copied, so the device data itself never
                    // reaches the caller.
                    response.AddInfo(result.Information);
                }

                if (request.ImportMobileDevices)
                {
                    var result = await ImportMobileDevices(request.ProviderId, initiatingUser.Id, request.OldestSyncDate);
                    response.AddInfo(result.Information);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Any exception here, such as a failure while saving an asset, replaces the
                // response built so far. Messages gathered before it are dropped and only an Error
                // is returned.
                _logger.Error("A problem occurred while trying to import assets from Google Workspace.", ex);
                return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to import assets from Google Workspace.");
            }
        }

        /// <summary>
        /// Fetches ChromeOS devices and, when the fetch reports success, maps and saves each one
        /// under the initiating user's ID. The fetch response is returned so its messages reach
        /// Import.
        /// </summary>
        private async Task<ServiceLayerResponse> ImportChromeDevices(Guid googleProviderId, string initiatingUser, DateTime? oldestSyncDate)
        {
            var chromeDeviceResponse = await _googleWorkspaceApiWrapper.GetAllChromeDevices(googleProviderId, oldestSyncDate);

            if (chromeDeviceResponse.IsSuccess)
            {
                var assets = _autoMapper.Map<IEnumerable<AssetAudit>>(chromeDeviceResponse.Data);
                foreach (var asset in assets)
                {
                    // Saves run one after another, so an exception on one skips the rest and
                    // propagates to Import's catch.
                    await _assetAuditRepository.CreateAssetAudit(asset, initiatingUser);
                }
            }

            return chromeDeviceResponse;
        }

        /// <summary>
        /// Follows the same flow as ImportChromeDevices, but for mobile devices.
        /// </summary>
        private async Task<ServiceLayerResponse> ImportMobileDevices(Guid googleProviderId, string initiatingUser, DateTime? oldestSyncDate)
        {
            var mobileDeviceResponse = await _googleWorkspaceApiWrapper.GetAllMobileDevices(googleProviderId, oldestSyncDate);

            if (mobileDeviceResponse.IsSuccess)
            {
                var assets = _autoMapper.Map<IEnumerable<AssetAudit>>(mobileDeviceResponse.Data);
                foreach (var asset in assets)
                {
                    await _assetAuditRepository.CreateAssetAudit(asset, initiatingUser);
                }
            }

            return mobileDeviceResponse;
        }
    }
}
