using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;

public interface ILicenseServer
{
    /// <summary>
    /// Requests a license key based on the details of the request.
    /// </summary>
    Task<ServiceLayerResponse<CombinedAuthorizeResponse>> GetNewAuthorization(
        LicenseServerAuthorizationRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Request the current license information for a license key.
    /// </summary>
    Task<ServiceLayerResponse<DetailsResponseDetails>> GetNewDetails(
        LicenseServerDetailsRequest request,
        CancellationToken cancellationToken);

    Task<ServiceLayerResponse> NotifySupportWasRequested(
        LicenseServerSupportUserRequest request,
        CancellationToken cancellationToken);
}
