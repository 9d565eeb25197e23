using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseDetailsInteractor
{
    /// <summary>
    /// Gets the license details for the Organization page.
    /// Retrieves details from the Licensing Service via the LicenseComplianceService.
    /// </summary>
    Task<ServiceLayerResponse<LicenseDetailsResponse>> GetLicenseDetails(IUserIds initiatingUser);
}
