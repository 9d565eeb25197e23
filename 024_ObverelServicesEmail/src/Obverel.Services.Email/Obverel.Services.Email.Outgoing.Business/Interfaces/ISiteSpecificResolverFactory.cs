/*
 * Declares a factory that, for one Site, builds a site-specific process interactor and a license
 * compliance interactor, returned together as a tuple.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Services.Email.Common.Configuration;

namespace Obverel.Services.Email.Outgoing.Business.Interfaces;

public interface ISiteSpecificResolverFactory
{
    (ISiteSpecificProcessInteractor siteSpecificProcessInteractor, ILicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor) GenerateSiteSpecificDependencies(Site siteToProcess);
}
