using Obverel.Domain.Licensing.Common.Infrastructure;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingGlobals;

namespace Obverel.Domain.Licensing.Common.LicenseKeyModel
{
    // Representative class that contains the properties of a license key.
    public class LicenseKeyModel
    {
        public string? LicenseKeyText { get; set; }

        public uint ApplicationID { get; set; }
        public uint FormatID { get; set; }
        public uint HWID { get; set; }
        public ulong? SiteId { get; set; }
        public bool IsTimedLicense { get; set; }
        public DateTime? LicenseExpirationDate { get; set; }
        public DateTime? LicenseCreationDate { get; set; }
        public bool IsAPIModuleEnabled => true; // The API module is always "available" and not tied to a singular install, so it's always set to be enabled
        public bool IsOldIncomingEmailModuleEnabled { get; set; }
        public bool IsIncomingEmailModuleEnabled => true; // The incoming email module is always "available" and not tied to a singular install, so it's always set to be enabled
        public bool IsAssetManagementModuleEnabled { get; set; }
        public bool IsActiveDirectoryModuleEnabled { get; set; }
        public bool IsBillingModuleEnabled { get; set; }
        public bool IsSupportSurveyModuleEnabled { get; set; }
        public IDictionary<AvailableModules, bool> ModulesEnabledState
        {
            get
            {
                // A new dictionary is built on every read, so writing to it never changes the
                // model's flags. It covers only the four settable modules; API and incoming email
                // are always enabled, and the old incoming email flag is not included.
                return new Dictionary<AvailableModules, bool>()
                {
                        { LicenseKeyModel.AvailableModules.ActiveDirectory, this.IsActiveDirectoryModuleEnabled }
                      , { LicenseKeyModel.AvailableModules.AssetManagement, this.IsAssetManagementModuleEnabled }
                      , { LicenseKeyModel.AvailableModules.Billing, this.IsBillingModuleEnabled }
                      , { LicenseKeyModel.AvailableModules.SupportSurvey, this.IsSupportSurveyModuleEnabled }
                };
            }
        }

        public uint AgentsCount { get; set; }
        public uint EndUsersCount { get; set; }
        public uint AssetsCount { get; set; }

        public uint ProductivityModelParameterValue { get; set; }
        public int DeploymentEnvironmentParameterValue { get; set; }
        /// <summary>
        /// Only exactly 1 enables the model; any other value, such as 2, reads as disabled.
        /// </summary>
        public bool IsProductivityModelEnabled => this.ProductivityModelParameterValue == 1; // 0 is to indicate that the productivity model is NOT enabled, and 1 is to indicate that the productivity model IS enabled
        /// <summary>
        /// Any int is cast without a check, so values with no named member come back as unnamed
        /// enum values.
        /// </summary>
        public DeploymentEnvironments DeploymentEnvironment => (DeploymentEnvironments)this.DeploymentEnvironmentParameterValue;
        public bool IsNextActionGrandfatherClauseEnabled { get; set; }
        public bool IsDemoLicense { get; set; }
        /// <summary>
        /// Reads "Agent" when the productivity model is off and "User" when it is on.
        /// </summary>
        public string AgentUserTextDescriptionForLicenseModel => (this.IsProductivityModelEnabled == false) ? "Agent" : "User";
        /// <summary>
        /// Zero agents also take the plural: 0 gives "Licenses", 1 gives "License".
        /// </summary>
        public string LicenseNounFormBasedOnAgentCount => (this.AgentsCount == 1) ? "License" : "Licenses";
        public bool IsTestLicense { get; set; }

        public enum AvailableModules
        {
            AssetManagement,
            ActiveDirectory,
            Billing,
            SupportSurvey,
        }
    }
}
