/*
 * Holds license details as plain properties: an optional expiration date, feature flags, an
 * unsigned agent count, a deployment environment and demo and test markers. DeploymentEnvironments
 * comes from LicensingGlobals.
 */
using System;
using Obverel.Domain.Licensing.Common.Infrastructure;

using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingGlobals;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicensingServiceLicenseDetails
    {
        public DateTime? LicenseExpirationDate { get; set; }
        public bool HasAssetManagement { get; set; }
        public bool HasIdentityManagement { get; set; }
        public bool HasBilling { get; set; }
        public bool HasSurvey { get; set; }
        public uint AgentsCount { get; set; }
        public bool IsTeam { get; set; }

        public DeploymentEnvironments DeploymentEnvironment { get; set; }
        public bool IsGrandfathered { get; set; }

        public bool IsDemo { get; set; }

        public bool IsTest { get; set; }
    }
}
