/*
 * Builds a dependency provider for one site from the application's root provider, then resolves a
 * process interactor and a license compliance interactor from it. Both come from the same
 * site-specific provider and are returned together as a tuple.
 */
using System;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using Microsoft.Extensions.DependencyInjection;



namespace Obverel.Services.Email.Outgoing.DependencyInjection
{
    public class SiteSpecificResolverFactory : ISiteSpecificResolverFactory
    {
        /// <summary>
        /// Root provider that each site-specific provider is built from.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        public SiteSpecificResolverFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public (ISiteSpecificProcessInteractor, ILicenseComplianceDetailsInteractor) GenerateSiteSpecificDependencies(Site siteToProcess)
        {
            var siteSpecificServiceProvider = DependencyResolverFactory.GenerateSiteSpecificDependencyResolver(siteToProcess, _serviceProvider);
            // GetRequiredService throws if an interactor isn't registered, so a missing
            // registration fails here instead of returning null.
            var iSiteSpecificProcessInteractor = siteSpecificServiceProvider.GetRequiredService<ISiteSpecificProcessInteractor>();
            var iLicenseComplianceDetailsInteractor = siteSpecificServiceProvider.GetRequiredService<ILicenseComplianceDetailsInteractor>();

            return (iSiteSpecificProcessInteractor, iLicenseComplianceDetailsInteractor);
        }
    }
}
