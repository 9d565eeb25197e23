/*
 * Fetches Chrome OS devices and mobile devices from the Google Workspace Admin Directory API for
 * one provider. Each call takes an optional oldest sync date, defaulting to null, and wraps its
 * result in a service-layer response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models = Obverel.Domain.Models;
using GoogleApis = Google.Apis;
using GoogleApisDirectoryV1 = Google.Apis.Admin.Directory.directory_v1;


namespace Obverel.Domain.Business.Assets.Google.Interfaces
{
    public interface IGoogleWorkspaceApiWrapper
    {
        public Task<Models.ServiceLayerResponse<IEnumerable<GoogleApisDirectoryV1.Data.ChromeOsDevice>>> GetAllChromeDevices(Guid providerId, DateTime? oldestSyncDate = null);

        public Task<Models.ServiceLayerResponse<IEnumerable<GoogleApisDirectoryV1.Data.MobileDevice>>> GetAllMobileDevices(Guid providerId, DateTime? oldestSyncDate = null);
    }
}
