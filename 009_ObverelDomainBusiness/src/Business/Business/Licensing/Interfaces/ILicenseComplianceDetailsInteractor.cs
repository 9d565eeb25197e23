/*
 * Declares one asynchronous fetch of license compliance details, wrapped in a
 * ServiceLayerResponse.
 */
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseComplianceDetailsInteractor
{
    Task<ServiceLayerResponse<LicenseComplianceDetails>> GetComplianceDetails();
}
