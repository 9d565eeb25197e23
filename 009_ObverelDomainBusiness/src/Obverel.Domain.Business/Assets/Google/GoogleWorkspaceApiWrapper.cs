/*
 * Fetches ChromeOS and mobile device lists from the Google Admin Directory API for a stored OAuth
 * provider. Each public fetch first calls Connect. Connect loads the provider row, decrypts its
 * refresh token and client secret through secure storage, exchanges them for an access token and
 * builds a fresh DirectoryService, so nothing is cached between calls. The fetch then pages
 * through the list endpoint until no next-page token remains. Any failure, including a missing
 * provider row, a missing refresh token or failed decryption inside Connect, is logged and turned
 * into a Warning on the returned response instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Assets.Google.Interfaces;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.SecureStorage.Interfaces;

namespace Obverel.Domain.Business.Assets.Google
{
    public class GoogleWorkspaceApiWrapper : IGoogleWorkspaceApiWrapper
    {
        /// <summary>
        /// Directory API alias for the customer account of the authenticated credential, so no
        /// explicit customer ID has to be stored.
        /// </summary>
        private const string _customerId = "my_customer";

        private readonly IOAuthProviderRepository _oAuthProviderRepository;
        private readonly ILogger<GoogleWorkspaceApiWrapper> _logger;
        private readonly ISecureStorage _secureStorage;
        private readonly IOAuthProvider _oAuthProvider;

        public GoogleWorkspaceApiWrapper(IOAuthProviderRepository oAuthProviderRepository, ISecureStorage secureStorage, ILogger<GoogleWorkspaceApiWrapper> logger, IOAuthProvider oAuthProvider)
        {
            _oAuthProviderRepository = oAuthProviderRepository;
            _logger = logger;
            _oAuthProvider = oAuthProvider;
            _secureStorage = secureStorage;
        }

        /// <summary>
        /// Returns active ChromeOS devices ordered by serial number. When oldestSyncDate is set, it
        /// returns only those whose sync falls on or after that day.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ChromeOsDevice>>> GetAllChromeDevices(Guid providerId, DateTime? oldestSyncDate = null)
        {
            try
            {
                var service = await Connect(providerId);
                var request = service.Chromeosdevices.List(_customerId);
                request.OrderBy = ChromeosdevicesResource.ListRequest.OrderByEnum.SerialNumber;
                // The trailing '..' makes an open-ended range, so the query reads 'status:active
                // sync:<yyyy-MM-dd>..'. Only the date part is sent and the time of day is dropped.
                request.Query = oldestSyncDate is null ? "status:active" : $"status:active sync:{oldestSyncDate?.ToString("yyyy-MM-dd")}..";
                var listRequest = await request.ExecuteAsync();
                var devices = new List<ChromeOsDevice>();
                // A null first page means no matches, and the method then returns an empty list
                // rather than null.
                if (listRequest.Chromeosdevices != null)
                {
                    do
                    {
                        devices.AddRange(listRequest.Chromeosdevices);
                        // The next-page token is copied onto the same request object, so
                        // ExecuteAsync fetches the following page with the original query and
                        // ordering. A null token ends the loop once the last page has been added.
                        request.PageToken = listRequest.NextPageToken;
                        if (request.PageToken is null)
                            break;
                        listRequest = await request.ExecuteAsync();
                    }
                    while (listRequest.Chromeosdevices is not null);
                }

                return new ServiceLayerResponse<IEnumerable<ChromeOsDevice>>().SetData(devices);
            }
            catch (global::Google.GoogleApiException ex) when (ex.Error.Code == 403)
            {
                // A 403 gets its own permission-specific message. In this case and in the catch
                // below, the response carries no device data.
                _logger.WarnFormat("Could not query Google Workspace for ChromeOS for provider {providerId} due to permissions", ex, providerId);
                return new ServiceLayerResponse<IEnumerable<ChromeOsDevice>>().AddInfo<Warning>("Provider does not have permission to query Google Workspace for ChromeOS devices");
            }
            catch (Exception ex)
            {
                // Catches everything else, including exceptions thrown by Connect and
                // GetSecureData, so callers receive a Warning response instead of an exception.
                _logger.WarnFormat("Could not query Google Workspace for ChromeOS devices for provider {providerId}", ex, providerId);
                return new ServiceLayerResponse<IEnumerable<ChromeOsDevice>>().AddInfo<Warning>("Could not query Google Workspace for ChromeOS devices");
            }
        }

        /// <summary>
        /// Works like GetAllChromeDevices but for mobile devices, filtering on approved status and
        /// ordering by device ID. Paging, empty-result handling and error mapping behave the same
        /// way.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<MobileDevice>>> GetAllMobileDevices(Guid providerId, DateTime? oldestSyncDate = null)
        {
            try
            {
                var service = await Connect(providerId);
                var request = service.Mobiledevices.List(_customerId);

                request.OrderBy = MobiledevicesResource.ListRequest.OrderByEnum.DeviceId;
                if (oldestSyncDate is not null)
                    request.Query = $"status:approved sync:{oldestSyncDate?.ToString("yyyy-MM-dd")}..";

                else
                    request.Query = "status:approved";

                var listRequest = await request.ExecuteAsync();
                var devices = new List<MobileDevice>();
                if (listRequest.Mobiledevices != null)
                {
                    do
                    {
                        devices.AddRange(listRequest.Mobiledevices);
                        request.PageToken = listRequest.NextPageToken;
                        if (request.PageToken is null)
                            break;
                        listRequest = await request.ExecuteAsync();
                    }
                    while (listRequest.Mobiledevices is not null);
                }

                return new ServiceLayerResponse<IEnumerable<MobileDevice>>().SetData(devices);
            }
            catch (global::Google.GoogleApiException ex) when (ex.Error.Code == 403)
            {
                _logger.WarnFormat("Could not query Google Workspace for mobile devices for provider {providerId} due to permissions", ex, providerId);
                return new ServiceLayerResponse<IEnumerable<MobileDevice>>().AddInfo<Warning>("Provider does not have permission to query Google Workspace for mobile devices");
            }
            catch (Exception ex)
            {
                _logger.WarnFormat("Could not query Google Workspace for mobile devices for provider {providerId}", ex, providerId);
                return new ServiceLayerResponse<IEnumerable<MobileDevice>>().AddInfo<Warning>("Could not query Google Workspace for mobile devices");
            }
        }

        /// <summary>
        /// Builds an authenticated Directory client for one provider ID and obtains a new access
        /// token on every call.
        /// </summary>
        private async Task<DirectoryService> Connect(Guid id)
        {
            // First throws InvalidOperationException when no provider matches the ID, and that
            // exception reaches the callers' generic catch.
            var row = (await _oAuthProviderRepository.Get(new OAuthProviderFilter
            {
                Id = new GuidFilter
                {
                    Type = GuidMatchType.EqualTo,
                    Values = new List<Guid> { id }
                }
            })).First();

            // Without a refresh token no access token can be obtained, so the method fails early
            // with a logged error.
            if (row.RefreshTokenId is null)
            {
                _logger.ErrorFormat("Google oAuth provider {providerId} is missing a refresh token", id);
                throw new ArgumentNullException(nameof(row.RefreshTokenId), "Google oAuth provider is missing a refresh token");
            }

            var refreshToken = await GetSecureData((Guid)row.RefreshTokenId);

            var clientId = row.ClientId;
            var clientSecret = await GetSecureData(row.ClientSecretId);

            string accessToken = await _oAuthProvider.GetAccessTokenFromRefreshToken(refreshToken, clientId, clientSecret);

            // The credential wraps only the access token and has no way to refresh it, so the
            // service works only while that token stays valid. Each fetch therefore builds its own
            // service.
            var credential = GoogleCredential.FromAccessToken(accessToken);

            // The provider's stored name becomes the client's application name.
            var service = new DirectoryService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                ApplicationName = row.Name,
            });

            return service;
        }

        /// <summary>
        /// Decrypts and returns a secret stored under the given ID. Connect uses it for both the
        /// refresh token and the client secret.
        /// </summary>
        private async Task<string> GetSecureData(Guid secureDataId)
        {
            var accessTokenResult = await _secureStorage.RetrieveAsStringAsync(secureDataId);
            // A decryption failure is raised as an ArgumentNullException naming secureDataId,
            // which the public fetch methods turn into a Warning.
            if (!accessTokenResult.WasDecryptionSuccessful)
            {
                _logger.Warn("Secure data unable to be decrypted.");
                throw new ArgumentNullException(nameof(secureDataId), "Secure data unable to be decrypted.");
            }

            return accessTokenResult.Data;
        }
    }
}
