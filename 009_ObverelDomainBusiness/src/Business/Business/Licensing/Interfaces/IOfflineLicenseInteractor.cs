/*
 * Declares the offline licensing exchange: producing a LicenseServerAuthorizeSiteRequest for the
 * initiating user, and applying a signed JWT that yields license compliance details.
 */
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Business.Licensing.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IOfflineLicenseInteractor
{
    Task<ServiceLayerResponse<LicenseComplianceDetails>> ApplyOfflineLicense(IUserIds initiatingUser, string signedJwt, CancellationToken cancellationToken);

    Task<ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>> GetOfflineLicenseRequest(IUserIds initiatingUser, CancellationToken cancellationToken);
}
