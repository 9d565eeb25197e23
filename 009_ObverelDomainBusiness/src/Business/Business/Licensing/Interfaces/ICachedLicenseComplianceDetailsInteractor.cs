/*
 * Declares the same compliance-details call as ILicenseComplianceDetailsInteractor, under a name
 * marking it as cached.
 */
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ICachedLicenseComplianceDetailsInteractor
{
    Task<ServiceLayerResponse<LicenseComplianceDetails>> GetComplianceDetails();
}
