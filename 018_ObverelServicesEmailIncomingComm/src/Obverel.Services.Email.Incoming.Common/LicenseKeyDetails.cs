/*
 * Carries license values read from the database: two module flags, the licensed agent count and an
 * optional expiration date. The properties are read-only and set only by the four-argument
 * constructor; the parameterless one leaves them false, 0, false and null.
 */
using System;

namespace Obverel.Services.Email.Incoming.Common
{
    public class LicenseKeyDetails
    {
        public LicenseKeyDetails()
        {
        }

        public LicenseKeyDetails(bool isProductivityModelEnabled, int agentLicenseCount,
            bool isIncomingEmailModuleEnabled, DateTime? expirationDate)
        {
            IsProductivityModelEnabled = isProductivityModelEnabled;
            AgentLicenseCount = agentLicenseCount;
            IsIncomingEmailModuleEnabled = isIncomingEmailModuleEnabled;
            ExpirationDate = expirationDate;
        }

        public bool IsProductivityModelEnabled { get; }
        public int AgentLicenseCount { get; }
        public bool IsIncomingEmailModuleEnabled { get; }
        public DateTime? ExpirationDate { get; }
    }
}
